// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture, UIPanel, UIFont):
// plain components that keep what is set on them. Nothing is drawn.
using UnityEngine;

[StandIn]
public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int width = 100;
	public int height = 100;
	public int depth;
	private Transform mParent;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = Mathf.Clamp01(value); color = c; }
	}

	// Whether the widget was moved under another parent since the last call.
	public bool ParentHasChanged()
	{
		bool changed = transform.parent != mParent;
		mParent = transform.parent;
		return changed;
	}

	// Snaps the widget to whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1f;
	public bool fillCenter = true;
	public bool mAllowCorrection = true;
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public bool mDisableSizeCorrection;
}

public class UITexture : UIWidget
{
	public Material material;
	public Shader shader;
	public bool allowCorrection = true;
	private Texture mTexture;

	// As in NGUI, without a texture of its own the widget shows its material's texture.
	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (material != null ? material.mainTexture : null); }
		set { mTexture = value; }
	}

	// Takes the texture's own size, as NGUI does.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if(tex != null)
		{
			width = tex.width;
			height = tex.height;
		}
		base.MakePixelPerfect();
	}
}

[StandIn]
public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	// Clip region: x, y centre and z, w size; a zero size means no clipping.
	public Vector4 clipRange;
}

[StandIn]
public class UIFont : MonoBehaviour
{
}
