// Stand-in for NGUI's UILocalize: puts the text of its key into the UILabel beside it.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
	// The value of key (a scene or prefab file sets it through key).
	private string mKey = "";

	public string key
	{
		get
		{
			return mKey;
		}
		set
		{
			mKey = value;
			if (enabled)
			{
				Localize();
			}
		}
	}

	void Start()
	{
		Localize();
	}

	// As NGUI does, a label shown again takes the current language's text.
	void OnEnable()
	{
		Localize();
	}

	void OnLocalize(Localization _loc)
	{
		Localize();
	}

	private void Localize()
	{
		Localization loc = Localization.instance;
		UILabel label = GetComponent<UILabel>();
		if (loc != null && label != null && !string.IsNullOrEmpty(mKey))
		{
			label.text = loc.Get(mKey);
		}
	}
}
