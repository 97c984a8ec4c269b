/*
 * Data for one skin: its ProductName, IdlePSprite array and EyeColor.
 */
using UnityEngine;

public class Skin
{
    public string ProductName;
    public Sprite[] IdlePSprite;
    public Color EyeColor;
}
