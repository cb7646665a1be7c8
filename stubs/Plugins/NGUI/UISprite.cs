// Stands in for NGUI's UIBasicSprite, UISprite and UITexture: what to draw and how much of it.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

	[SerializeField] protected Type mType = Type.Simple;
	[SerializeField] protected float mFillAmount = 1f;

	public Type type { get { return mType; } set { mType = value; MarkAsChanged(); } }
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
}

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName = "";

	/// <summary>The sprite's name within its atlas.</summary>
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value ?? ""; MarkAsChanged(); } }
}

public class UITexture : UIBasicSprite
{
	[SerializeField] Texture mTexture;
	[SerializeField] Material mMaterial;
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Texture mainTexture { get { return mTexture; } set { mTexture = value; MarkAsChanged(); } }
	public Material material { get { return mMaterial; } set { mMaterial = value; MarkAsChanged(); } }
	/// <summary>The shader set here, else the material's.</summary>
	public Shader shader
	{
		get { return mShader != null ? mShader : (mMaterial != null ? mMaterial.shader : null); }
		set { mShader = value; MarkAsChanged(); }
	}
	/// <summary>The part of the texture drawn, in 0-1 texture coordinates.</summary>
	public Rect uvRect { get { return mRect; } set { mRect = value; MarkAsChanged(); } }

	/// <summary>Also sizes the widget to its texture.</summary>
	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mTexture == null) return;
		width = Mathf.RoundToInt(mTexture.width * mRect.width);
		height = Mathf.RoundToInt(mTexture.height * mRect.height);
	}
}
