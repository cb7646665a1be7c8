/*
 * Adds stringValue to Gem, mapping gem_type 1 to 5 onto the localized keys str_10733 to str_10737.
 * Any other type gives an empty string.
 */
using Data;

public static class GemUtil
{
    public static string stringValue(this Gem gem)
    {
        string name=string.Empty;
        switch(gem.gem_type)
        {
            case 1:
                name = StrUtil.GetText("str_10733");
                break;
            case 2:
                name =  StrUtil.GetText("str_10734");
                break;
            case 3:
                name = StrUtil.GetText("str_10735");
                break;
            case 4:
                name =  StrUtil.GetText("str_10736");
                break;
            case 5:
                name =  StrUtil.GetText("str_10737");
                break;
        }
        return name;
    }
}
