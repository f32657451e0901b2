/*
 * Ties a localization key to a sibling component of type T and calls the subclass's OnValueChanged
 * on enable, on every language-change event and whenever Key is set. If no T is found, OnEnable
 * stops before subscribing. OnDisable still unsubscribes.
 */
using UnityEngine;

public abstract class AbstractLocalized<T> : MonoBehaviour where T : Component
{
    [SerializeField]
    private string m_key;

    protected abstract void OnValueChanged();

    protected string key;
    protected T Target;
    protected object value;

    void Awake()
    {
        key = m_key;
    }

    public string Key
    {
        get
        {
            return m_key;
        }
        set
        {
            m_key = value;
            key = m_key;
            OnValueChanged();
        }
    }

    protected virtual void OnEnable()
    {
        Target = GetComponent<T>();
        if (Target == null)
        {
            return;
        }
        LocalizationManager.Instance().ChangeLanguageEvent += OnValueChanged;
        OnValueChanged();
    }

    protected virtual void OnDisable()
    {
        LocalizationManager.Instance().ChangeLanguageEvent -= OnValueChanged;
    }
}
