/*
 * Shared static colours and UI positions, grouped in two structs. The fields are static but not
 * readonly, so any code can reassign them and every reader sees the change.
 */
using UnityEngine;

public struct ColorConfig
{
    /// <summary>
    /// Fully transparent: all four channels are zero.
    /// </summary>
    public static Color Alpha  = new Color(0,0,0,0);
    public static Color Mask   = new Color(0.3921569f, 0.3921569f, 0.3921569f, 1f);
}

public struct VectorConfig
{
    public static Vector3 prestigePanel_Underframe_Position = new Vector3(0, -1300, 0);
    public static Vector2 warningPanel_CancelBtn_Position = new Vector2(150f, -95f);
    public static Vector2 warningPanel_CancelBtn_MovePosition = new Vector2(0, -95f);
    public static Vector2 animation_Diamond_MovePosition = new Vector2(155f, 620f);
    public static Vector2 animation_Medal_MovePosition = new Vector2(155f, -592f);
}
