/*
 * Base for placed structures. It registers with GameScene on its first Update, unregisters on
 * destroy, and breaks when a layer-12 collider enters it. Breaking spawns breakObject with the
 * same parent, position, rotation and scale, and plays the "houkai" sound through the audio child
 * made in Start. It then sets the Animator's isDown flag and removes the structure from GameScene.
 */
using UnityEngine;

public class StructureBase : MonoBehaviour
{
    public GameObject breakObject;
    public Transform fieldObjectBase;
    public Transform model;
    public GameObject HoukaiAudio;
    GameObject houkaiSEobj;

    public Vector2 size;
    public string structureTag;

    bool isDown;

    /// <summary>
    /// Protected so subclasses with their own Update, such as MobSpawner, can repeat the one-time
    /// registration.
    /// </summary>
    protected bool isFirstUpdate;
    // Start is called before the first frame update
    void Start()
    {
        isDown = false;
        if(HoukaiAudio != null)
        {
            houkaiSEobj = Instantiate(HoukaiAudio);
            houkaiSEobj.transform.parent = transform;
            houkaiSEobj.transform.localPosition = Vector3.zero;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer != 12)
        {
            return;
        }
        // isDown lets the break run only once per structure.
        if (isDown)
        {
            return;
        }
        GameObject newBreakObject = Instantiate(breakObject);
        newBreakObject.transform.SetParent(transform.parent);
        newBreakObject.transform.position = transform.position;
        newBreakObject.transform.localRotation = transform.localRotation;
        newBreakObject.transform.localScale = transform.localScale;
        if(houkaiSEobj != null)
        {
            AudioManager.Instance.PlaySEUnique3D("houkai",houkaiSEobj.GetComponent<AudioSource>(),100,1,1.0f);
        }
        isDown = true;

        // Needs an Animator on this same object.
        gameObject.GetComponent<Animator>().SetBool("isDown", true);
        GameScene.instance.RemoveStructure(this);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isFirstUpdate)
        { 
            isFirstUpdate = true;
            FirstUpdate();
        }
    }

    protected void FirstUpdate()
    {
        GameScene.instance.AddStructure(this);
    }

    private void OnDestroy()
    {
        GameScene.instance.RemoveStructure(this);
    }

}
