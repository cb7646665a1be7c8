/// <summary>
/// Handler signature that receives a buff together with its sender and target heroes.
/// </summary>
public delegate void BuffEventDelegate(Buff buff, HeroController sender, HeroController target);
