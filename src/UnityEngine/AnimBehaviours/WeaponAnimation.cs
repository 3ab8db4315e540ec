using System;
using System.Collections;

namespace UnityEngine.AnimBehaviours
{
	// The hand weapon's swing: plays an attack clip and, while the swing lasts, reports each object
	// that the weapon's trigger collider touches.
	public class WeaponAnimation : MonoBehaviour
	{
		public event Action<GameObject> OnHit;
		[NonSerialized]
		public bool isAttacking;
		public string[] attackAnimations;
		public float attackTime = 0.5f;

		// -1 picks one of the attack clips at random.
		public void AttackAnim(int attackID)
		{
			if (attackID < 0)
				attackID = Random.Range(0, attackAnimations.Length);
			GetComponent<Animation>().CrossFade(attackAnimations[attackID], 0.1f);
			StopAllCoroutines();
			StartCoroutine(Swing());
		}

		private IEnumerator Swing()
		{
			isAttacking = true;
			yield return new WaitForSeconds(attackTime);
			isAttacking = false;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (isAttacking && OnHit != null)
				OnHit(other.gameObject);
		}
	}
}
