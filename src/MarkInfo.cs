/// <summary>
/// Symbol data: each MarkInfo carries its sprite name, kind, group, color and pay ratio, which
/// SpinResult matches lines against; its atlases are filled later by SlotModel.InitAtlases.
/// </summary>
public enum EExtraMarkType { mark, wild, bonus, scatter }

public enum EExtraMarkGroup { fruit, bar, seven }

public class MarkAnimationInfo
{
    public UIAtlas atlas;
    public string prefix;
    public string sprite;
    public float dy;
}

public class MarkInfo
{
    public int id;
    public string spriteName;
    public EExtraMarkType markType;
    public EExtraMarkGroup group;
    public int color;
    public int pay;
    public UIAtlas spriteAtlas;
    public UIAtlas blurspriteAtlas;
    public MarkAnimationInfo animationInfo;
}
