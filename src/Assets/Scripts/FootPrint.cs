/*
 * Keeps a footprint under targetTransform at the character's height for its first second, destroys
 * its particle object after 5 s and itself after 30 s. It is reparented each frame to the
 * character's parent.
 */
using UnityEngine;

public class FootPrint : MonoBehaviour
{
    public Transform targetTransform;
    public Transform charaPosition;
    [SerializeField] GameObject particle;

    bool removeParticle;

    float timer;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void LateUpdate()
    {
        transform.parent = charaPosition.parent;

        timer += Time.deltaTime;
        if(timer < 1)
        { 
            transform.position = new Vector3(targetTransform.position.x, charaPosition.position.y, targetTransform.position.z);
        }
        if(timer > 5 && !removeParticle)
        {
            removeParticle = true;
            Destroy(particle);
        }
        if(timer > 30)
        {
            Destroy(gameObject);
        }
    }
}
