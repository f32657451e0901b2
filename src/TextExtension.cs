/*
 * Component that only stores a private key string serialized for the Unity inspector.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class TextExtension : MonoBehaviour
{
    [UnityEngine.SerializeField]
    string m_key;
}
