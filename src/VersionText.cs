/*
 * At start, writes the bundle version into the text component as "ver " followed by the version.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersionText : MonoBehaviour 
{
	public Text		text;
	
	void	Start () 
	{
		if( text != null )
		{
			text.text = string.Format("ver {0}", BundleInfo.Version);
		}

	}
}
