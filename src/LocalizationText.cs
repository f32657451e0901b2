/*
 * Puts the localized string for the key into the sibling Text.
 */
using UnityEngine.UI;

public class LocalizationText : AbstractLocalized<Text>
{
    protected override void OnValueChanged()
    {
        value = LocalizationManager.Instance().GetText(key);
        Target.text = (string)value;
    }
}
