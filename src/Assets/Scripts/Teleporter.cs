using UnityEngine;

public class Teleporter : MonoBehaviour
{
    [SerializeField] Transform targetPosition;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Only a collider with Player on the same object is moved, directly to targetPosition.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Player player = other.GetComponent<Player>();
        if (player)
        {
            other.transform.position = targetPosition.position;
        }
    }
}
