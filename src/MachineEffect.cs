/*
 * Shows the machine sprite for a level together with the animated effect objects that belong to
 * that level. Upgrade swaps the sprite and then rebuilds the effects. The previous level's effects
 * are destroyed first, so only one level's effects exist at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MachineEffect : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake, so Upgrade must not run before Awake.
    /// </summary>
    Image machineImage;
    /// <summary>
    /// Holds the objects created by UIAnimationUtil.AddAni under this transform so that
    /// ClearEffects can destroy them on the next upgrade.
    /// </summary>
    List<GameObject> effectList = new List<GameObject>();

    void Awake()
    {
        machineImage = this.transform.GetComponent<Image>();
    }

    public void Upgrade(string level)
    {
        // The level string forms the resource key, so level "3" loads "Machine3".
        machineImage.sprite = ResManager.machinesRes["Machine" + level];
        PlayEffects(level);
    }

    void PlayEffects(string level)
    {
        ClearEffects();
        // Levels other than "1" to "6" match no case and leave the machine with no effects after
        // the clear.
        switch (level)
        {
            case "1":
                effectList.Add(UIAnimationUtil.AddAni("Machine/SmokeLeft", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/SmokeRight", this.transform));
                break;
            case "2":
                effectList.Add(UIAnimationUtil.AddAni("Machine/GreenLight", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/RedLight", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/Cardiogram", this.transform));
                break;
            case "3":
                effectList.Add(UIAnimationUtil.AddAni("Machine/Water", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/SmokeLeft", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/SmokeRight", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/ControlColumn", this.transform));
                break;
            case "4":
                effectList.Add(UIAnimationUtil.AddAni("Machine/ArrowYellow", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/Code", this.transform));
                break;
            case "5":
                effectList.Add(UIAnimationUtil.AddAni("Machine/ArrowGreen", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/Instrument", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/BlueLight", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/Robot", this.transform));
                break;
            case "6":
                effectList.Add(UIAnimationUtil.AddAni("Machine/Sonar", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/Phone", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/CircleLight", this.transform));
                effectList.Add(UIAnimationUtil.AddAni("Machine/Bee", this.transform));
                break;

        }
    }

    void ClearEffects()
    {
        foreach (GameObject effect in effectList)
        {
            Destroy(effect);
        }
        effectList.Clear();
    }
}
