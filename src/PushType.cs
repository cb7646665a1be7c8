/// <summary>
/// Local push ids, the 1-based slots that OptionSetting.IsPushOn reads.
/// </summary>
public enum PushType
{
	MysteryMerchant = 2
}
