/*
 * Fades a sprite in 0.02-second steps: each step lowers alpha by 0.05, drifts up along the
 * camera's up axis and stretches height. The coroutine restarts itself until alpha reaches zero,
 * then destroys the object.
 */
using System;
using System.Collections;
using UnityEngine;

public class TroopDeadEffect : MonoBehaviour
{
	public SpriteRenderer sr;  

	private void Start()
	{
		this.StartCoroutine("DeadEffect");
	}
	private IEnumerator DeadEffect()
	{
		if (this.sr.color.a <= 0f)
		{
			this.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(this.gameObject);
			yield return 0;
		}
		else
		{
			this.sr.color -= new Color(0f, 0f, 0f, 0.05f);
			this.transform.position += Camera.main.transform.up * 0.05f;
			this.transform.localScale += new Vector3(0f, 0.1f, 0f);
		}
		yield return new WaitForSeconds(0.02f);
		this.StartCoroutine("DeadEffect");
		yield break;
	}
}
