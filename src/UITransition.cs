/*
 * Drives show and hide transitions on an optional Animator and an optional PivotOut on the same
 * object; either one can be absent and is then skipped.
 */
using UnityEngine;

public class UITransition : MonoBehaviour
{
	Animator anim;
	PivotOut pivot;

	[SerializeField] bool defaultIn;

	public bool screenControlled = true;

	private void Awake()
	{
		anim = GetComponent<Animator>();
		pivot = GetComponent<PivotOut>();

		// With defaultIn set, the object starts shown through the normal In path with StartIn
		// false.
		if (defaultIn)
			In(false);

		if (anim != null)
			anim.logWarnings = false;
	}

	public void SetIn(bool state, bool startIn = false)
	{
		if (state)
			In(startIn);
		else
			Out(startIn);
	}

	public virtual void In(bool startIn = false)
	{
		if (anim != null)
		{
			anim.SetBool("In", true);
			anim.SetBool("StartIn", startIn);
		}

		if (pivot != null)
		{
			pivot.SetIn(true);
		}
	}

	public virtual void Out(bool startIn = false)
	{
		if (anim != null)
		{
			anim.SetBool("In", false);
			anim.SetBool("StartIn", false);
		}

		if (pivot != null)
		{
			pivot.SetIn(false);
		}
	}
}
