using UnityEngine;
using UnityEngine.UI;

public class LastEvent : Event
{
	[SerializeField] Image statusImage;
	/// <summary>
	/// Init does nothing and does not call base.Init, so no instructions or heading are set.
	/// </summary>
	[SerializeField] Text infoText;
	bool previous = true;
	int index;

	public override void Init()
	{
	}
}
