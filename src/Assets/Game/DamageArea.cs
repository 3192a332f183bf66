/*
 * Deals damage on contact in two ways. Collisions hurt a CharacterBase by speed times mass when
 * this object moves faster than a threshold. With the trigger-only option, any CharacterBase
 * entering the trigger takes a fixed amount with no direction. FixedUpdate measures speed and the
 * movement vector from the position change in each physics step.
 */
using UnityEngine;

public class DamageArea : MonoBehaviour
{
    Vector3 beforePosition;
    public GameObject parent;
    public float speed;
    Vector3 movement;
    public float mass;
    public float speedHanteiLine;
    [SerializeField]
    bool isTriggerOnly;//衝突を検知せずトリガーのみ
    [SerializeField]
    float fixedDamage;
    void Start()
    {
        // A threshold left at zero falls back to 5 units per second.
        if (speedHanteiLine == 0)
        {
            speedHanteiLine = 5f;
        }
        beforePosition = this.transform.position;
    }
    void OnCollisionEnter(Collision collision)
    {
        // Hits on the object set as parent never deal damage.
        if(collision.gameObject==parent)
        {
            return;
        }
        if (speed > speedHanteiLine)
        {
            if (collision.gameObject.GetComponent<CharacterBase>())
            {
                collision.gameObject.GetComponent<CharacterBase>().AddDamage(speed * mass, movement);
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (isTriggerOnly)
        {
            if (other.gameObject.GetComponent<CharacterBase>())
            {
                other.gameObject.GetComponent<CharacterBase>().AddDamage(fixedDamage,Vector3.zero);
            }
        }
    }
    void FixedUpdate()//速度を測るためのもの
    {
        var movement = this.transform.position - beforePosition;
        this.movement = movement;
        speed = movement.magnitude / Time.deltaTime;

        beforePosition = this.transform.position;
    }
}
