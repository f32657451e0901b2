/*
 * Shows the sprite found for the key and resizes the Image to it.
 */
using UnityEngine.UI;
using UnityEngine;
public class LocalizationImage : AbstractLocalized<Image>
{
    protected override void OnValueChanged()
    {
        value = LocalizationManager.Instance().GetSprite(key);
        Target.sprite = (Sprite)value;
        Target.SetNativeSize();
    }
}
