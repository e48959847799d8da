/*
 * Copies a Toggle's on state into an Animator bool parameter named by onBool. It does this on
 * every value change and whenever the component is enabled, so the animator matches the toggle
 * when shown.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator), typeof(Toggle))]
public class ToggleParameters : MonoBehaviour 
{
	public string onBool = "Is On";

	private Animator animator;
	private Toggle toggle;
	
	void Awake()
	{
		animator = GetComponent<Animator>();

		toggle = GetComponent<Toggle>();

		if( toggle != null )
			toggle.onValueChanged.AddListener( OnValueChanged );
	}

	void	OnEnable()
	{
		OnValueChanged( toggle.isOn );
	}

	void	OnDestroy()
	{
		if( toggle != null )
			toggle.onValueChanged.RemoveListener( OnValueChanged );
	}

	private void		OnValueChanged( bool isOn )
	{
		if( null == animator )
			return;

		// A null or empty parameter name turns the copying off.
		if( onBool != null && onBool.Length > 0 )
			animator.SetBool( onBool, isOn );
	}
}
