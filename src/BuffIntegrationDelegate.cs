/// <summary>
/// Same shape as BuffEventDelegate, with an extra Buff, newBuff, as the first parameter.
/// </summary>
public delegate void BuffIntegrationDelegate(Buff newBuff, Buff buff, HeroController sender, HeroController target);
