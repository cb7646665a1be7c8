/// <summary>
/// Sixteen panel kinds, numbered from 0 (Main) to 15 (NoticeWeb).
/// </summary>
public enum LibraryPanelType
{
	Main,
	Cards,
	Character,
	Story,
	Visitor,
	PhoneBind,
	RedeemCode,
	OST,
	Openning,
	PwdChange,
	BetaAward,
	Center,
	MailBind,
	Help,
	MailSend,
	NoticeWeb
}
