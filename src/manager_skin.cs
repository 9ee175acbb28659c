using System;
using UnityEngine;

/// <summary>
/// The look of a piece: its skin (kind and number) and base, or a photo shown by its sprite.
/// </summary>
public class manager_skin : MonoBehaviour
{
    // The names go to the opponent and make the shop keys "isBuy-easyN", so they keep their spelling.
    public enum etype { easy, flags, premium, pseudo, d3D, prize, photo }

    public etype type;
    public int num;
    public int numBase;

    public void SetSkin(etype type, int num, int numBase)
    {
        this.type = type;
        this.num = num;
        this.numBase = numBase;
    }

    // An unknown kind is an easy skin.
    public void SetSkin(string typeName, int num)
    {
        etype parsed;
        Enum.TryParse(typeName, out parsed);
        SetSkin(parsed, num, numBase);
    }

    public void SetSkinFromSprite(Sprite photo)
    {
        type = etype.photo;
        GetComponent<SpriteRenderer>().sprite = photo;
    }

    public void SetMainBase(int numBase)
    {
        this.numBase = numBase;
    }
}
