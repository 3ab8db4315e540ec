/*
 * Counts a cooldown down each frame and, once it reaches zero, tries to hit the target if it is
 * under 4 units away and in front.
 */
using UnityEngine;


public class EnemyAttack : MonoBehaviour
{

    public GameObject target;
    public int attackDamage;
    public float attackTimer;
    public float coolDown;

    void Start()
    {
        attackTimer = 0;
    }

    void Update()
    {
        if (attackTimer > 0)
        {
            attackTimer -= Time.deltaTime;
        }

        // Clamping to zero lets the exact zero test fire; without it, an overshoot below zero
        // would never attack again.
        if (attackTimer < 0)
        {
            attackTimer = 0;
        }

        if (attackTimer == 0)
        {
            Attack();
        }
    }

    private void Attack()
    {
        float distance = Vector3.Distance(target.transform.position, transform.position);
        Vector3 dirToTarget = (target.transform.position - transform.position).normalized;
        float dot = Vector3.Dot(dirToTarget, transform.forward);

        // A missed attempt leaves the timer at zero, so the attack is retried every frame.
        if (distance < 4.0f && dot > 0)
        {
            target.SendMessage("Attack", -attackDamage);
            BroadcastMessage("AttackAnim");
            attackTimer = coolDown;
        }

    }

    private void Die()
    {
        this.enabled = false;
    }


}
