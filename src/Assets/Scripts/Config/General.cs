/*
 * Serializable structs holding designer-entered data for characters and props, laid out in the
 * Odin inspector with an icon preview on the left and identifying fields stacked beside it.
 */
using UnityEngine;
using Sirenix.OdinInspector;
namespace General;

[System.Serializable]
public struct Characterss
{
    /// <summary>
    /// The 55-pixel "Split" column holds the icon preview, and every field tagged "Split/Meta"
    /// stacks vertically to its right.
    /// </summary>
    [HorizontalGroup("Split", 55, LabelWidth = 100), HideLabel, PreviewField(55, ObjectFieldAlignment.Left)]
    public Texture Icon;
    [VerticalGroup("Split/Meta"), LabelText("名字")]
    public string Name;
    [VerticalGroup("Split/Meta"), LabelText("选择人物预制体"), AssetsOnly]
    public GameObject HighModelPrefab;
    [VerticalGroup("Split/Meta"), LabelText("游戏人物预制体"), AssetsOnly]
    public GameObject LowModelPrefab;
    /// <summary>
    /// MinValue(0) clamps values only when edited in the inspector.
    /// </summary>
    [LabelText("基础血量"), MinValue(0), BoxGroup("属性")]
    public int BaseHp;
    [LabelText("攻击距离"), MinValue(0), BoxGroup("属性")]
    public float AttackDistanse;
    [LabelText("基础攻击力"), MinValue(0), BoxGroup("属性")]
    public int BasePower;
    [LabelText("攻击力成长百分比"), MinValue(0), BoxGroup("属性")]
    public float PowerGrowup;
    [LabelText("基础防御力"), MinValue(0), BoxGroup("属性")]
    public int BaseDefense;
    [LabelText("防御力成长百分比"), MinValue(0), BoxGroup("属性")]
    public float DefenseGrowup;
}


[System.Serializable]
public struct Prop
{
    /// <summary>
    /// This is the same split layout as characters, with a narrower label width.
    /// </summary>
    [HorizontalGroup("Split", 55, LabelWidth = 70), HideLabel, PreviewField(55, ObjectFieldAlignment.Left)]
    public Texture Icon;
    [VerticalGroup("Split/Meta"), LabelText("名字")]
    public string Name;
    [VerticalGroup("Split/Meta"), LabelText("初始攻击力")]
    public int InitPower;
    [VerticalGroup("Split/Meta"), LabelText("初始防御力")]
    public int InitDefense;
}
