// Stand-in for the NGUI UI library's widgets, atlas and font (NGUI 2.x), written for this build. No drawing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	protected Material mMat;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	// Offset of the widget's rectangle from its pivot, in units of its size.
	public Vector2 pivotOffset
	{
		get { int p = (int)mPivot; return new Vector2(-0.5f * (p % 3), 0.5f * (p / 3)); }
	}

	// Size in local units; NGUI 2 widgets take their pixel size from localScale.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	public virtual Material material { get { return mMat; } set { mMat = value; } }

	public virtual Texture mainTexture
	{
		get { Material mat = material; return (mat != null) ? mat.mainTexture : null; }
		set { Material mat = material; if (mat != null) mat.mainTexture = value; }
	}

	public virtual void MakePixelPerfect() { RoundPosition(); }

	protected void RoundPosition()
	{
		Vector3 pos = transform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		transform.localPosition = pos;
	}
}

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = string.IsNullOrEmpty(value) ? "" : value; }
	}

	public override Material material { get { return (mAtlas != null) ? mAtlas.spriteMaterial : null; } }

	// Sprite data for the current name (through the atlas' replacement); with no name, the atlas' first sprite.
	public UIAtlas.Sprite GetAtlasSprite()
	{
		if (mAtlas == null) return null;
		if (!string.IsNullOrEmpty(mSpriteName)) return mAtlas.GetSprite(mSpriteName);
		List<UIAtlas.Sprite> list = mAtlas.spriteList;
		if (list.Count == 0) return null;
		mSpriteName = list[0].name;
		return list[0];
	}

	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp == null) return;
		Vector3 scale = transform.localScale;
		float pixelSize = mAtlas.pixelSize;
		scale.x = Mathf.RoundToInt(sp.outer.width * pixelSize) * Mathf.Sign(scale.x);
		scale.y = Mathf.RoundToInt(sp.outer.height * pixelSize) * Mathf.Sign(scale.y);
		scale.z = 1f;
		transform.localScale = scale;
		base.MakePixelPerfect();
	}
}

public class UISlicedSprite : UISprite
{
	// Left, bottom, right, top border of the sliced sprite, in pixels.
	public Vector4 border
	{
		get
		{
			UIAtlas.Sprite sp = GetAtlasSprite();
			if (sp == null) return Vector4.zero;
			Rect o = sp.outer, i = sp.inner;
			return new Vector4(i.xMin - o.xMin, i.yMin - o.yMin, o.xMax - i.xMax, o.yMax - i.yMax) * atlas.pixelSize;
		}
	}

	// A sliced sprite keeps its scale.
	public override void MakePixelPerfect() { RoundPosition(); }
}

public class UILabel : UIWidget
{
	[SerializeField] string mText = "";

	// As in NGUI 2, a null text is ignored.
	public string text { get { return mText; } set { if (value != null) mText = value; } }

	// Printed size relative to the font size: no glyph data here, so half a line height per character.
	public override Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string l in lines) if (l.Length > longest) longest = l.Length;
			return new Vector2(longest * 0.5f, Mathf.Max(lines.Length, 1));
		}
	}
}

public class UITexture : UIWidget
{
	[SerializeField] Shader mShader;

	public Shader shader
	{
		get
		{
			if (mShader == null && mMat != null) mShader = mMat.shader;
			if (mShader == null) mShader = Shader.Find("Unlit/Texture");
			return mShader;
		}
		set { mShader = value; if (mMat != null && value != null) mMat.shader = value; }
	}

	// Setting a texture with no material makes one with the texture's shader, as NGUI does.
	public override Texture mainTexture
	{
		get { return (mMat != null) ? mMat.mainTexture : null; }
		set
		{
			if (mMat == null) mMat = new Material(shader);
			mMat.mainTexture = value;
		}
	}

	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) transform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}
}

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();
	[SerializeField] float mPixelSize = 1f;
	[SerializeField] UIAtlas mReplacement;

	public Material spriteMaterial
	{
		get { return (mReplacement != null) ? mReplacement.spriteMaterial : material; }
		set { if (mReplacement != null) mReplacement.spriteMaterial = value; else material = value; }
	}

	public List<Sprite> spriteList
	{
		get { return (mReplacement != null) ? mReplacement.spriteList : sprites; }
		set { if (mReplacement != null) mReplacement.spriteList = value; else sprites = value; }
	}

	public float pixelSize
	{
		get { return (mReplacement != null) ? mReplacement.pixelSize : mPixelSize; }
		set { if (mReplacement != null) mReplacement.pixelSize = value; else mPixelSize = Mathf.Clamp(value, 0.25f, 4f); }
	}

	// Every sprite on this atlas follows the replacement (HD/SD switching); sprites look up their data each time.
	public UIAtlas replacement
	{
		get { return mReplacement; }
		set
		{
			UIAtlas rep = value;
			if (rep == this) rep = null;
			if (rep != null && rep.replacement == this) rep.replacement = null;
			mReplacement = rep;
		}
	}

	public Sprite GetSprite(string name)
	{
		if (mReplacement != null) return mReplacement.GetSprite(name);
		if (string.IsNullOrEmpty(name)) return null;
		foreach (Sprite s in sprites) if (s != null && s.name == name) return s;
		return null;
	}
}

public class UIFont : MonoBehaviour
{
}
