using UnityEngine;
using UnityEngine.UI;

public class LocalisationStringFinder : MonoBehaviour
{	
	private bool subscribed;

	public Text Text { get; private set;}
	public string EnglishVersion { get; private set;}
	
	void OnEnable()
	{
		Init(false);
		LocaliseLabel();
		if(!subscribed)
			Localisation.LanguageUpdated += LocaliseLabel;
		subscribed = true;
	}
	
	void OnDisable()
	{
		Localisation.LanguageUpdated -= LocaliseLabel;
		subscribed = false;
	}
	
	//use the localisation script to set the string for the current language
	public void LocaliseLabel()
	{
		Localisation.Inst.LocaliseLabel(this);
	}
	
	//force the english version, so it can be changed and translated in code
	public void ForceText(string text)
	{
		EnglishVersion = text;
	}

	public void Init(bool force = false)
	{
		if(!Text || force)
		{
			Text = GetComponent<Text>();
			EnglishVersion = Text.text;
		}
	}
}
