/*
 * Spawns SpawnTarget copies at its own position and rotation, and registers itself as a structure
 * through FirstUpdate. After the timer runs out, each frame has a 10 percent chance to try, and
 * only while GameScene holds fewer characters than spawnLimit. A try resets the timer to 1 s, and
 * a real spawn sets it to 10 s.
 */
using UnityEngine;

public class MobSpawner : StructureBase
{
    [SerializeField] GameObject SpawnTarget;
    // Start is called before the first frame update
    float spawnTimer;
    void Start()
    {
        spawnTimer = 1;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isFirstUpdate)
        {
            isFirstUpdate = true;
            FirstUpdate();
        }
        int lot = Random.Range(0, 100);
        spawnTimer -= Time.deltaTime;
        if (spawnTimer < 0 && GameScene.instance.characters.Count < GameScene.instance.spawnLimit && lot < 10)
        {
            spawnTimer = 1;
            SpawnCheck();
        }
    }

    void SpawnCheck()
    {
        // Spawns only while the player is within despawnDistance, and only if a 3-unit forward ray
        // from 1 unit up hits nothing on layers 0, 3 and 13.
        if ((GameScene.instance.player.transform.position - transform.position).magnitude >= GameScene.instance.despawnDistance) { return; }
        if(!spawnFieldCheck()){ return; }
        SpawnMob();
    }

    void SpawnMob()
    {
        GameObject mob = Instantiate(SpawnTarget);
        mob.transform.SetParent(GameScene.instance.transform);
        mob.transform.position = transform.position;
        mob.transform.rotation = transform.rotation;
        spawnTimer = 10;
    }
    bool spawnFieldCheck()
    {
        Vector3 origin = transform.position + new Vector3(0, 1f, 0);
        int layerMask = (1) | (1 << 3) | (1 << 13);
        RaycastHit hit;
        if (!Physics.Raycast(new Ray(origin, transform.forward), out hit, 3, layerMask))
        {
            return true;
        }
        return false;
    }
}
