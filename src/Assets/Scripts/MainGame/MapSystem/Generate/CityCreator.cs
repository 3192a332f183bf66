/*
 * Generates a grid city once, at Start. A map of 2-unit cells is filled with main roads that cross
 * the whole area and shorter connector roads. Road and ground tiles are built and merged into one
 * mesh per 100-unit chunk. Trees and lights go along the main roads, houses line every road, and
 * random filler takes the cells that are left. All steps share the map grid (x outer, y inner) and
 * the loads and subLoads lists, and each step depends on what the earlier ones wrote. SpaceCheck
 * tests a footprint and HousePrint claims it, so a placement happens only when all its cells are
 * still 0.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CityCreator : MonoBehaviour
{
    //マネージャはこれ
    /*
        ドキュメントのアプデ
        2023/03/08 最初にフィールド、ロードの情報を作る
    */
    /// <summary>
    /// フィールドのペアレントプレハブ
    /// </summary>
    public GameObject fieldParentPrefab;
    /// <summary>
    /// ロードのプレハブ
    /// </summary>
    public GameObject loadPrefab1;
    /// <summary>
    /// 生成したアセットの親
    /// </summary>
    public Transform StructureRoot;

    /// <summary>
    /// 生成するオブジェクトのリスト。用意すること
    /// </summary>
    public List<StructureBase> Structurs;
    //家のマテリアル
    public List<Material> Structuresmaterials;
    /// <summary>
    /// Filler objects that SpawnChaos picks in about 2 of every 100 attempts instead of a house.
    /// They use the same size fields and footprint checks as Structurs, but they stay under
    /// StructureRoot rather than being grouped by chunk.
    /// </summary>
    public List<StructureBase> accesory;
    /// <summary>
    /// ロードのマテリアル
    /// </summary>
    public Material loadMaterial;
    /// <summary>
    /// 地面のマテリアル
    /// </summary>
    public Material jimenMaterial;
    public Material grassMaterial;

    /// <summary>
    /// One prefab is chosen at random for each tree. Trees go on the strip column next to a main
    /// road, at every 8th cell.
    /// </summary>
    public List<GameObject> treePrefabs;
    /// <summary>
    /// May be left empty, in which case SpawnLight places nothing. Each light sits 4 cells after a
    /// tree spot, so trees and lights alternate every 4 cells.
    /// </summary>
    public List<GameObject> lightPrefabs;


    /// <summary>
    /// Main roads, each 4 cells wide and spanning the whole map in one direction. They are shuffled
    /// after creation, and their rects are clamped to the grid when painted.
    /// </summary>
    private List<V_Load> loads;
    /// <summary>
    /// Connector roads, 2 cells wide. Each runs from a main road to the nearest crossing road on
    /// one side.
    /// </summary>
    private List<V_Load> subLoads;


    // ○<横>
    // 　<縦>
    private List<List<Transform>> fieldParents;

    // ○<横>
    // 　<縦>
    private List<List<int>> map;

    /// <summary>
    /// Filled lazily by AskStructureParent, and its chunk keys start at 1.
    /// </summary>
    private Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>> StructureObjectList;
    // 0 -> structureIndex
    // 1 -> Chunk x
    // 2 -> Chunk y

    private Vector3 startPosition;

    /// <summary>
    /// Zero leaves Unity's random state untouched. Any other value makes generation repeat for the
    /// same sizes and prefab lists.
    /// </summary>
    public int seed;

    /// <summary>
    /// Area size in world units, with each cell 2 units wide: width 400 gives 200 cells and four
    /// 100-unit chunks. CheckNearCross also uses these fields as the fallback end of a connector.
    /// </summary>
    public int width = 0;
    public int hight = 0;

    /// <summary>
    /// Countdown in seconds, used only by Update.
    /// </summary>
    private float cnt;
    // Start is called before the first frame update
    void Start()
    {
        cnt = 5;
        // Captured before CreateJimen moves the creator to the origin. CreateHouse puts
        // StructureRoot back at this position.
        startPosition = transform.position;
        StructureObjectList = new Dictionary<int, Dictionary<int, Dictionary<int, GameObject>>>();
        if (seed != 0)
        {
            UnityEngine.Random.InitState(seed);
        }
        // The order below matters. CreateLoad paints the roads. CreateJimen tiles every cell still
        // none. CreateMainLoadMargin marks a 2-cell jimen strip beside each main road. CreateHouse
        // lines the roads and treats that strip as a margin. AkitiUme then fills every cell still
        // 0.
        CreateLoad(new Vector2(width, hight));
        CreateJimen(new Vector2(width, hight));
        CreateMainLoadMargin(2);
        CreateHouse();

        AkitiUme();

        CheckLoadCrossPoint();


        // The random state is reseeded from the clock after generation, so random calls made later
        // no longer follow the seed.
        UnityEngine.Random.InitState(DateTime.Now.Day + DateTime.Now.Second);
    }

    void Update()
    {
        cnt -= Time.deltaTime;
        // Once the 5-second countdown passes zero it is set to 99999, so this branch is not taken
        // again for that many seconds.
        if (cnt < 0)
        {
            cnt = 99999;
        }
    }

    public void OnPressedCombineButton()
    {

    }

    //ロードを作成や
    void CreateLoad(Vector2 area)
    {
        // Resets the road lists and the chunk parents, so the lists built in this call start
        // empty.
        loads = new List<V_Load>();
        subLoads = new List<V_Load>();
        fieldParents = new List<List<Transform>>();

        //1マスは二つ分で１ブロック
        int MapSqareX = ((int)Mathf.Floor(area.x) / 2);
        int MapSqareY = ((int)Mathf.Floor(area.y) / 2);

        // マップ情報
        SetUpMap(MapSqareX, MapSqareY);

        //一つは100なので
        int fieldX = (int)Mathf.Ceil(area.x / 100);
        // Chunks are 100 units wide and the count is rounded up: width 250 gives 3 chunks along x,
        // while the map has 125 columns.
        int fieldY = (int)Mathf.Ceil(area.y / 100);
        SetUpField(fieldX, fieldY);

        // These steps must run in this order. Main roads come first, because createSubLoad starts
        // connectors from them and ends them at roads already listed. RegistLoadToMap then paints
        // and clamps every road into the map before tiles are placed.
        CreateMainLoad(area);

        //SuffleLoad
        loads = ShuffleLoad(loads);
        //subLoadクリエイト
        createSubLoad(area);

        //ロードをマップ情報へ登録
        RegistLoadToMap();

        for (int x = 0; x < MapSqareX; x++)
        {
            for (int y = 0; y < MapSqareY; y++)
            {
                bool isLoad = false;

                if (map[x][y] == (int)MapType.load)
                {
                    isLoad = true;
                }
                if (isLoad == true)
                {
                    GameObject agent = Instantiate(loadPrefab1);
                    // Each chunk holds 50 cells of 2 units. Example: cell x=73 goes to chunk
                    // 146/100 = 1, at local x 1+23*2 = 47. With that chunk at 100, the tile lands
                    // at 147, the centre of cell 73.
                    agent.transform.SetParent(fieldParents[(int)Mathf.Floor((x * 2) / 100)][(int)Mathf.Floor((y * 2) / 100)]);
                    agent.transform.localPosition = new Vector3(1 + (x % 50) * 2, 0, 1 + (y % 50) * 2);
                }
            }
        }
        // All tiles in each chunk are merged into one mesh with the road material, and the tiles
        // themselves are destroyed.
        foreach (List<Transform> parentList in fieldParents)
        {
            foreach (Transform parent in parentList)
            {
                CombineMesh(parent, loadMaterial);
            }
        }
    }

    void CreateJimen(Vector2 area)
    {
        // A fresh parent list is built, so this pass merges only its own tiles. The road chunk
        // parents from CreateLoad stay under the creator with their merged meshes.
        fieldParents = new List<List<Transform>>();

        //1マスは二つ分で１ブロック
        int MapSqareX = ((int)Mathf.Floor(area.x) / 2);
        int MapSqareY = ((int)Mathf.Floor(area.y) / 2);

        //一つは100なので
        int fieldX = (int)Mathf.Ceil(area.x / 100);
        int fieldY = (int)Mathf.Ceil(area.y / 100);
        SetUpField(fieldX, fieldY);

        for (int x = 0; x < MapSqareX; x++)
        {
            for (int y = 0; y < MapSqareY; y++)
            {
                bool isLoad = false;

                if (map[x][y] == (int)MapType.load)
                {
                    isLoad = true;
                }
                // At this point the map holds only none and load values, so every cell that is not
                // road gets a tile.
                if (isLoad == false)
                {
                    // Ground tiles use the same prefab as road tiles; only the material passed to
                    // CombineMesh differs.
                    GameObject agent = Instantiate(loadPrefab1);
                    agent.transform.SetParent(fieldParents[(int)Mathf.Floor((x * 2) / 100)][(int)Mathf.Floor((y * 2) / 100)]);
                    agent.transform.localPosition = new Vector3(1 + (x % 50) * 2, 0, 1 + (y % 50) * 2);
                }

            }
        }
        foreach (List<Transform> parentList in fieldParents)
        {
            foreach (Transform parent in parentList)
            {
                CombineMesh(parent, jimenMaterial);
            }
        }
        // CombineMesh bakes tile positions in world space and resets each chunk parent to local
        // zero. Moving the creator to the origin therefore makes the merged meshes draw where the
        // tiles stood when built, as long as the creator has no rotation or scale.
        transform.position = Vector3.zero;
    }

    /// <summary>
    /// none is 0, the value SetUpMap writes. Print writes load, and CreateMainLoadMargin writes
    /// jimen. HousePrint writes other values for structures. SpaceCheck and AkitiUme treat any
    /// nonzero cell as taken.
    /// </summary>
    enum MapType { none, load, jimen }

    /// <summary>
    /// A road in cell coordinates. startPoint and endPoint are opposite corners and rect spans
    /// them. area keeps the world-unit size that Print needs to find the grid bounds.
    /// </summary>
    class V_Load
    {
        public Vector2 startPoint;
        public Vector2 endPoint;
        public Rect rect;
        public bool isVirtical;

        public Vector2 area;

        public void Print(List<List<int>> map)
        {

            int MapSqareX = ((int)Mathf.Floor(area.x) / 2);
            int MapSqareY = ((int)Mathf.Floor(area.y) / 2);


            // Print clamps the road's own points and then rebuilds rect, so every later reader of
            // this road sees the clamped values. The end is exclusive in the loops. Example: a
            // vertical road at x 198 on a 200-column map has end x 202, which is clamped to 199.
            // Its rect width becomes 1, so only column 198 is painted. Its end y of 200 becomes
            // 199, so the last row stays unpainted.
            if (startPoint.x < 0) startPoint.x = 0;
            if (startPoint.y < 0) startPoint.y = 0;
            if (endPoint.x >= MapSqareX) endPoint.x = MapSqareX - 1;
            if (endPoint.y >= MapSqareY) endPoint.y = MapSqareY - 1;
            rect = new Rect(startPoint.x, startPoint.y, endPoint.x - startPoint.x, endPoint.y - startPoint.y);
            // A zero or negative width or height skips painting entirely.
            for (int w = 0; w < rect.width; w++)
            {
                for (int h = 0; h < rect.height; h++)
                {
                    int x = (int)startPoint.x + w;
                    int y = (int)startPoint.y + h;
                    map[x][y] = (int)MapType.load;
                }
            }
        }
    }

    /// <summary>
    /// Allocates the grid as map[x][y], with every cell set to 0 (MapType.none).
    /// </summary>
    void SetUpMap(int xCnt, int yCnt)
    {
        map = new List<List<int>>();

        for (int i = 0; i < xCnt; i++)
        {
            map.Add(new List<int>());
            for (int j = 0; j < yCnt; j++)
            {
                map[i].Add(0);
            }
        }
    }

    void RegistLoadToMap()
    {
        foreach (V_Load load in loads)
        {
            load.Print(map);
        }
        foreach (V_Load load in subLoads)
        {
            load.Print(map);
        }
    }

    //親game Objectの配列作成
    void SetUpField(int x, int y)
    {
        // Appends to fieldParents without clearing it, so each caller resets the list first. Chunk
        // (i,j) sits at local (i*100, 0, j*100).
        for (int i = 0; i < x; i++)
        {
            List<Transform> xList = new List<Transform>();
            for (int j = 0; j < y; j++)
            {
                GameObject parent = Instantiate(fieldParentPrefab);
                parent.transform.SetParent(transform);
                parent.transform.localPosition = new Vector3(i * 100, 0, j * 100);
                xList.Add(parent.transform);
            }
            fieldParents.Add(xList);
        }
    }

    //メインの生成アルゴリズム
    void CreateMainLoad(Vector2 area)
    {
        //1マスは二つ分で１ブロック
        //一つずつ生成
        int MapSqareX = ((int)Mathf.Floor(area.x) / 2);
        int MapSqareY = ((int)Mathf.Floor(area.y) / 2);

        //ロードの幅
        int startWidth = 4;
        int loadMargin = 50;

        // Random.Range with int bounds excludes the max, so 200 columns ask for 1 to 19 vertical
        // roads. Fewer may result, because a candidate still too close after 10 retries is
        // dropped.
        int xCount = UnityEngine.Random.Range(1, MapSqareX / 10);
        int yCount = UnityEngine.Random.Range(1, MapSqareY / 10);

        //たて方向
        for (int i = 0; i < xCount; i++)
        {
            int x = UnityEngine.Random.Range(0, MapSqareX);

            int mapCuttCount = 10;
            while (CheckNearLoad(true, x, startWidth, loadMargin) == true && mapCuttCount > 0)
            {
                x = UnityEngine.Random.Range(0, MapSqareX);
                mapCuttCount--;
            }

            if (CheckNearLoad(true, x, startWidth, loadMargin) == false)
            {
                V_Load virticalLoad = new V_Load();
                virticalLoad.startPoint = new Vector2(x, 0);
                // The road spans every row; Print later clamps its end to the grid.
                virticalLoad.endPoint = new Vector2(x + 4, MapSqareY);
                virticalLoad.rect = new Rect(x, 0, 4, MapSqareY);
                virticalLoad.isVirtical = true;
                virticalLoad.area = area;
                loads.Add(virticalLoad);
            }
        }
        for (int i = 0; i < yCount; i++)
        {
            int y = UnityEngine.Random.Range(0, MapSqareY);
            int mapCuttCount = 10;
            while (CheckNearLoad(false, y, startWidth, loadMargin) == true && mapCuttCount > 0)
            {
                y = UnityEngine.Random.Range(0, MapSqareY);
                mapCuttCount--;
            }
            if (CheckNearLoad(false, y, startWidth, loadMargin) == false)
            {
                V_Load horizontalLoad = new V_Load();
                horizontalLoad.startPoint = new Vector2(0, y);
                horizontalLoad.endPoint = new Vector2(MapSqareX, y + 4);
                horizontalLoad.rect = new Rect(0, y, MapSqareX, 4);
                horizontalLoad.isVirtical = false;
                horizontalLoad.area = area;
                loads.Add(horizontalLoad);
            }
        }
    }

    /// <summary>
    /// Marks a strip margin cells wide on both sides of each main road as jimen. Trees and lights
    /// go on the strip column next to the road. Cells already taken, such as other roads at
    /// crossings, are left as they are and get no tree or light.
    /// </summary>
    void CreateMainLoadMargin(int margin)
    {
        foreach (V_Load load in loads)
        {
            if (load.isVirtical == true)
            {
                //たて
                for (int x = 0; x < load.rect.height; x++)
                {
                    for (int y = 0; y < margin; y++)
                    {
                        int startMarginX = (int)load.rect.x - y - 1;
                        int endMarginX = (int)(load.rect.x + load.rect.width) + y;
                        if (endMarginX < map.Count)
                        {
                            if (map[endMarginX][(int)load.rect.y + x] == (int)MapType.none)
                            {
                                map[endMarginX][(int)load.rect.y + x] = (int)MapType.jimen;

                                // Only the column touching the road (y 0) gets objects: a tree at
                                // rows 0, 8 and 16, and a light at rows 4 and 12.
                                if (x % 8 == 0 && y == 0)
                                {
                                    SpawnTree(endMarginX, (int)load.rect.y + x);
                                }
                                if (x % 8 == 4 && y == 0)
                                {
                                    SpawnLight(endMarginX, (int)load.rect.y + x);
                                }
                            }

                        }
                        if (startMarginX >= 0 && map[startMarginX][(int)load.rect.y + x] == (int)MapType.none)
                        {
                            map[startMarginX][(int)load.rect.y + x] = (int)MapType.jimen;
                            if (x % 8 == 0 && y == 0)
                            {
                                SpawnTree(startMarginX, (int)load.rect.y + x);
                            }
                            if (x % 8 == 4 && y == 0)
                            {
                                SpawnLight(startMarginX, (int)load.rect.y + x);
                            }
                        }
                    }
                }
            }
            else
            {
                //よこ
                for (int x = 0; x < load.rect.width; x++)
                {
                    for (int y = 0; y < margin; y++)
                    {
                        int startMarginY = (int)load.rect.y - y - 1;
                        int endMarginY = (int)(load.rect.y + load.rect.height) + y;

                        if (startMarginY >= 0 && map[(int)load.rect.x + x][startMarginY] == (int)MapType.none)
                        {
                            // Here map[x] is the same as map[(int)load.rect.x + x], because every
                            // main horizontal road starts at column 0.
                            map[x][startMarginY] = (int)MapType.jimen;
                            if (x % 8 == 0 && y == 0)
                            {
                                SpawnTree((int)load.rect.x + x, startMarginY);
                            }
                            if (x % 8 == 4 && y == 0)
                            {
                                SpawnLight((int)load.rect.x + x, startMarginY);
                            }

                        }
                        if (endMarginY < map[x].Count)
                        {
                            if (map[(int)load.rect.x + x][endMarginY] == (int)MapType.none)
                            {
                                map[x][endMarginY] = (int)MapType.jimen;
                                if (x % 8 == 0 && y == 0)
                                {
                                    SpawnTree((int)load.rect.x + x, endMarginY);
                                }
                                if (x % 8 == 4 && y == 0)
                                {
                                    SpawnLight((int)load.rect.x + x, endMarginY);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Places a tree at the cell centre, 1 unit up, under StructureRoot. The map cell is left as
    /// jimen.
    /// </summary>
    void SpawnTree(int x, int y)
    {
        int index = UnityEngine.Random.Range(0, treePrefabs.Count);
        GameObject t = Instantiate(treePrefabs[index]);
        t.transform.SetParent(StructureRoot);
        t.transform.localPosition = new Vector3(1 + x * 2, 1, 1 + y * 2);
    }
    void SpawnLight(int x, int y)
    {
        // Lights are optional: an empty list places none.
        if (lightPrefabs.Count <= 0)
        {
            return;
        }
        int index = UnityEngine.Random.Range(0, lightPrefabs.Count);
        GameObject t = Instantiate(lightPrefabs[index]);
        t.transform.SetParent(StructureRoot);
        t.transform.localPosition = new Vector3(1 + x * 2, 1, 1 + y * 2);
    }

    /// <summary>
    /// Each main road sprouts connectors at right angles: vertical roads get horizontal connectors,
    /// and horizontal roads get vertical ones. The rects read here are still unclamped, because
    /// RegistLoadToMap runs after this.
    /// </summary>
    void createSubLoad(Vector2 area)
    {
        //たて
        foreach (V_Load load in loads)
        {
            if (load.isVirtical == true)
            {
                // Allows up to one connector per 5 cells of length. A vertical road 200 rows long
                // gives maxDiv 40, so 1 to 40 attempts.
                int maxDiv = (int)(load.rect.height / 5);
                int count = UnityEngine.Random.Range(1, maxDiv + 1);
                for (int i = 0; i < count; i++)
                {
                    spawnSubLoad(load.rect, false, 2, area);
                }
            }
            else
            {
                int maxDiv = (int)(load.rect.width / 5);
                int count = UnityEngine.Random.Range(1, maxDiv + 1);
                for (int i = 0; i < count; i++)
                {
                    spawnSubLoad(load.rect, true, 2, area);
                }
            }

        }
    }

    /// <summary>
    /// Picks one side of loadRect at random. Then, up to 5 times, it picks a spot along the road
    /// and runs a connector to the nearest crossing road on that side, found with CheckNearCross.
    /// The connector is kept only if CheckNearLoadRect finds no parallel road within 10 cells.
    /// After 5 failures nothing is added. Each connector added becomes an obstacle and an end point
    /// for later calls.
    /// </summary>
    void spawnSubLoad(Rect loadRect, bool isVartical, int width, Vector2 area)
    {
        //紐づくやつ探索
        int point = UnityEngine.Random.Range(0, 100);
        if (point < 50)
        {
            point = -1;
        }
        else
        {
            point = 1;
        }

        int resoloveLimit = 5;
        if (isVartical == true)
        {
            while (resoloveLimit > 0)
            {
                // Example with point 1 and a main road rect of (0,100,200,4), with startX 37. The
                // connector starts at row 104, just past the road, and covers columns 37 and 38.
                // It ends at the first horizontal road at larger y that spans column 37, or at
                // hight if there is none; Print later clamps that end.
                int startX = UnityEngine.Random.Range((int)loadRect.x, (int)(loadRect.x + loadRect.width));
                int startY = (int)(loadRect.y + loadRect.height);
                int endX = startX + width;
                int endY = 0;
                // With point below 0, the connector ends at the road's near edge (rect.y). It
                // starts at the end edge of the nearest horizontal road below, or at -hight, which
                // Print clamps to 0.
                if (point < 0)
                {
                    endY = (int)loadRect.y;
                    startY = CheckNearCross(isVartical, endY, point, startX);
                }
                else
                {
                    endY = CheckNearCross(isVartical, startY, point, startX);
                }
                resoloveLimit--;

                if (CheckNearLoadRect(isVartical, startX, startY, endX - startX, endY - startY, 10) == false)
                {
                    V_Load subLoad = new V_Load();
                    subLoad.startPoint = new Vector2(startX, startY);
                    subLoad.endPoint = new Vector2(endX, endY);
                    subLoad.rect = new Rect(startX, startY, endX - startX, endY - startY);
                    subLoad.isVirtical = isVartical;
                    subLoad.area = area;
                    subLoads.Add(subLoad);
                    return;
                }
            }
        }
        else
        {
            while (resoloveLimit > 0)
            {
                // Horizontal connectors do the same along x, starting from a random row of a
                // vertical main road.
                int startY = UnityEngine.Random.Range((int)loadRect.y, (int)(loadRect.y + loadRect.height));
                int startX = (int)(loadRect.x + loadRect.width);
                int endX = 0;
                int endY = startY + width;
                if (point < 0)
                {
                    endX = (int)loadRect.x;
                    startX = CheckNearCross(isVartical, endX, point, startY);
                }
                else
                {
                    endX = CheckNearCross(isVartical, startX, point, startY);
                }
                resoloveLimit--;

                if (CheckNearLoadRect(isVartical, startX, startY, endX - startX, endY - startY, 10) == false)
                {
                    V_Load subLoad = new V_Load();
                    subLoad.startPoint = new Vector2(startX, startY);
                    subLoad.endPoint = new Vector2(endX, endY);
                    subLoad.rect = new Rect(startX, startY, endX - startX, endY - startY);
                    subLoad.isVirtical = isVartical;
                    subLoad.area = area;
                    subLoads.Add(subLoad);
                    return;

                }
            }
        }

    }

    /// <summary>
    /// Returns one parent object per structure type and 100-unit chunk, creating it on first
    /// request. Keys are the chunk number plus 1: x 250 gives chunkX 3 and a parent at local x 200,
    /// while x 0..99 gives key 1 and a parent at 0. Coordinates are in world units, which is why
    /// SpawnHouse passes cell indices times 2.
    /// </summary>
    public Transform AskStructureParent(int structureIndex, int x, int y)
    {
        if (!StructureObjectList.ContainsKey(structureIndex))
        {
            StructureObjectList.Add(structureIndex, new Dictionary<int, Dictionary<int, GameObject>>());
        }
        int chunkX = x / 100 + 1;
        int chunkY = y / 100 + 1;

        if (!StructureObjectList[structureIndex].ContainsKey(chunkX))
        {
            StructureObjectList[structureIndex].Add(chunkX, new Dictionary<int, GameObject>());
        }
        if (!StructureObjectList[structureIndex][chunkX].ContainsKey(chunkY))
        {
            GameObject parentObj = Instantiate(fieldParentPrefab);
            parentObj.transform.SetParent(this.transform);
            parentObj.transform.localPosition = new Vector3((chunkX - 1) * 100, 0, (chunkY - 1) * 100);
            StructureObjectList[structureIndex][chunkX].Add(chunkY, parentObj);
        }
        return StructureObjectList[structureIndex][chunkX][chunkY].transform;
    }

    /// <summary>
    /// Finds where a road running from start in the direction of vector would first meet a
    /// perpendicular main or sub road whose span contains startOther, and returns that road's
    /// nearest edge. If none is found it returns width or hight, negated when vector is negative.
    /// </summary>
    int CheckNearCross(bool isVirtical, int start, int vector, int startOther)
    {
        //対向の二つの端から探索
        int borderEdge = width;
        if (isVirtical == true)
        {
            borderEdge = hight;
        }
        int lastStart = borderEdge;
        if (vector < 0) lastStart = -borderEdge;

        if (isVirtical == true)
        {
            foreach (V_Load load in loads)
            {
                if (load.isVirtical == false)
                {
                    // For the vertical search, vector below 0 keeps the largest endPoint.y below
                    // start, and vector above 0 keeps the smallest startPoint.y above start. The
                    // result does not depend on list order. Example: with start 104 and horizontal
                    // roads starting at y 140 and 170 over the column, the result is 140.
                    if (load.startPoint.x <= startOther && load.endPoint.x >= startOther)
                    {
                        if (vector < 0)
                        {
                            if (load.endPoint.y > lastStart && load.endPoint.y < start)
                            {
                                lastStart = (int)load.endPoint.y;
                            }
                        }
                        else
                        {
                            if (load.startPoint.y < lastStart && load.startPoint.y > start)
                            {
                                lastStart = (int)load.startPoint.y;
                            }

                        }
                    }
                }
            }

            foreach (V_Load load in subLoads)
            {
                if (load.isVirtical == false)
                {
                    if (load.startPoint.x <= startOther && load.endPoint.x >= startOther)
                    {
                        if (vector < 0)
                        {
                            if (load.endPoint.y > lastStart && load.endPoint.y < start)
                            {
                                lastStart = (int)load.endPoint.y;
                            }
                        }
                        else
                        {
                            if (load.startPoint.y < lastStart && load.startPoint.y > start)
                            {
                                lastStart = (int)load.startPoint.y;
                            }

                        }
                    }
                }
            }

        }
        else
        {

            // The horizontal branch searches along x, against vertical roads whose y-span contains
            // startOther.
            foreach (V_Load load in loads)
            {
                if (load.isVirtical == true)
                {
                    if (load.startPoint.y <= startOther && load.endPoint.y >= startOther)
                    {
                        if (vector < 0)
                        {
                            if (load.endPoint.x > lastStart && load.endPoint.x < start)
                            {
                                lastStart = (int)load.endPoint.x;
                            }
                        }
                        else
                        {
                            if (load.endPoint.x < lastStart && load.startPoint.x > start)
                            {
                                lastStart = (int)load.startPoint.x;
                            }

                        }
                    }
                }
            }

            foreach (V_Load load in subLoads)
            {
                if (load.isVirtical == true)
                {
                    if (load.startPoint.y <= startOther && load.endPoint.y >= startOther)
                    {
                        if (vector < 0)
                        {
                            if (load.endPoint.x > lastStart && load.endPoint.x < start)
                            {
                                lastStart = (int)load.endPoint.x;
                            }
                        }
                        else
                        {
                            if (load.endPoint.x < lastStart && load.startPoint.x > start)
                            {
                                lastStart = (int)load.startPoint.x;
                            }

                        }
                    }
                }
            }


        }


        return lastStart;
    }

    /// <summary>
    /// Reports whether a new main road of the given width at start would lie within margin cells of
    /// a parallel main road; only the loads list is checked. Example with an existing vertical road
    /// from x 100 to end 104 and margin 50: start 60 gives |100-64| = 36, too close. Start 160
    /// gives |104-160| = 56, accepted. Start 102 gives 2, too close.
    /// </summary>
    bool CheckNearLoad(bool isVirtical, int start, int width, int margin)
    {
        if (isVirtical == true)
        {
            //もしマージンより短いなら
            foreach (V_Load load in loads)
            {
                //たて方向のすこし大きなやつ
                if (load.isVirtical == true)
                {
                    int startY = (int)load.startPoint.x;
                    int endY = start;
                    if (start < load.startPoint.x)
                    {
                        endY = start + width;
                    }
                    else
                    {
                        startY = (int)load.endPoint.x;
                    }
                    if (Mathf.Abs(startY - endY) < margin)
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            foreach (V_Load load in loads)
            {
                //よこ方向のすこし大きなやつ
                if (load.isVirtical == false)
                {
                    int startY = (int)load.startPoint.y;
                    int endY = start;
                    if (start < load.startPoint.y)
                    {
                        endY = start + width;
                    }
                    else
                    {
                        startY = (int)load.endPoint.y;
                    }
                    if (Mathf.Abs(startY - endY) < margin)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Widens the candidate rect by margin cells on both sides, across the road's direction, and
    /// reports any overlap with a parallel main or sub road. Example: a vertical connector at x 50
    /// with width 2 and margin 10 is tested as x 40 to 62 over its own rows. Perpendicular roads
    /// are not tested, so connectors can start and end on them.
    /// </summary>
    bool CheckNearLoadRect(bool isVirtical, int startx, int starty, int width, int hight, int margin)
    {
        if (isVirtical == true)
        {
            Rect checkRect = new Rect((float)(startx - margin), (float)starty, width + (margin * 2), hight);
            foreach (V_Load load in loads)
            {
                //たて方向のすこし大きなやつ
                if (load.isVirtical == true)
                {
                    if (load.rect.Overlaps(checkRect))
                    {
                        return true;
                    }
                }
            }

            foreach (V_Load load in subLoads)
            {
                //たて方向のすこし大きなやつ
                if (load.isVirtical == true)
                {
                    if (load.rect.Overlaps(checkRect))
                    {
                        return true;
                    }
                }
            }
        }
        else
        {
            Rect checkRect = new Rect((float)startx, (float)(starty - margin), width, hight + (margin * 2));
            foreach (V_Load load in loads)
            {
                //よこ方向のすこし大きなやつ
                if (load.isVirtical == false)
                {
                    if (load.rect.Overlaps(checkRect))
                    {
                        return true;
                    }
                }
            }

            foreach (V_Load load in subLoads)
            {
                //よこ方向のすこし大きなやつ
                if (load.isVirtical == false)
                {
                    if (load.rect.Overlaps(checkRect))
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true when the cell lies inside any main road rect; Rect.Contains includes the min
    /// edge and excludes the max. Connectors are not checked.
    /// </summary>
    private bool IsContainLoad(int x, int y)
    {
        Vector2 v2 = new Vector2(x, y);
        foreach (V_Load load in loads)
        {
            if (load.rect.Contains(v2))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Main roads are lined with margin 2 so houses start beyond the jimen strip. With margin 0,
    /// every spot next to a main road would land on the strip and be refused by SpaceCheck.
    /// Connectors have no strip, so they use margin 0.
    /// </summary>
    void CreateHouse()
    {
        // StructureRoot goes back to the creator's starting position, since the creator itself now
        // sits at the origin.
        StructureRoot.position = startPosition;
        //たて
        foreach (V_Load load in loads)
        {
            HouseLineCheck(load, 2);
        }
        foreach (V_Load load in subLoads)
        {
            HouseLineCheck(load);
        }

    }

    /// <summary>
    /// Walks both sides of the road one cell at a time. When a house is placed, it skips ahead by
    /// the house's length along the road. Horizontal roads are lined above (facing up) and below
    /// (facing down); vertical roads are lined to the right and to the left. Example: a house 6
    /// units wide returns 3, so the next try on that side starts 3 cells later.
    /// </summary>
    private void HouseLineCheck(V_Load load, int margin = 0)
    {
        int lineCount, offset;
        if (load.isVirtical == false)
        {
            lineCount = (int)load.rect.width;
            offset = 0;

            int otherSideOffset = 0;

            while (lineCount > 0)
            {
                // The upper side starts at the first row past the road plus margin. For a main
                // road over rows 100..103 with margin 2, that is row 106, leaving strip rows 104
                // and 105 in between.
                int value = SpawnHouse((int)load.rect.x + offset, (int)(load.rect.y + load.rect.height) + margin, Vector2.up);
                if (value <= 0)
                {
                    lineCount--;
                    offset++;
                }
                else
                {
                    offset = offset + value;
                    lineCount = lineCount - value;
                }
            }

            lineCount = (int)load.rect.width;
            while (lineCount > 0)
            {
                // The lower side passes rect.y minus margin, and SpawnHouse shifts that down by
                // the house depth. Example: rect.y 100, margin 2 and a depth of 4 cells give rows
                // 94..97, ending just under strip row 98.
                int value = SpawnHouse((int)load.rect.x + otherSideOffset, (int)(load.rect.y) - margin, Vector2.down);
                if (value <= 0)
                {
                    lineCount--;
                    otherSideOffset++;
                }
                else
                {
                    otherSideOffset = otherSideOffset + value;
                    lineCount = lineCount - value;
                }
            }
        }
        else
        {
            lineCount = (int)load.rect.height;
            offset = 0;
            int otherSideOffset = 0;
            while (lineCount > 0)
            {
                int value = SpawnHouse((int)load.rect.x + (int)load.rect.width + margin, (int)load.rect.y + offset, Vector2.right);
                if (value <= 0)
                {
                    lineCount--;
                    offset++;
                }
                else
                {
                    offset = offset + value;
                    lineCount = lineCount - value;
                }
            }

            lineCount = (int)load.rect.height;
            while (lineCount > 0)
            {
                int value = SpawnHouse((int)load.rect.x - margin, (int)load.rect.y + otherSideOffset, Vector2.left);
                if (value <= 0)
                {
                    lineCount--;
                    otherSideOffset++;
                }
                else
                {
                    otherSideOffset = otherSideOffset + value;
                    lineCount = lineCount - value;
                }
            }
        }
    }

    //0で失敗
    private int SpawnHouse(int startx, int starty, Vector2 vec)
    {
        // Picks a random house type and tries to place it facing away from the road, in direction
        // vec. For down and left, the start moves back by the depth (size.y/2 cells) so the
        // footprint lies below or left of the given line. Returns the footprint length along the
        // road in cells, which the caller uses to step forward; 0 means nothing was placed.
        int structureIndex = UnityEngine.Random.Range(0, Structurs.Count);
        if (vec.y < 0)
        {
            starty = starty - (int)(Structurs[structureIndex].size.y / 2);
        }
        if (vec.x < 0)
        {
            startx = startx - (int)(Structurs[structureIndex].size.y / 2);
        }

        if (SpaceCheck(startx, starty, vec, Structurs[structureIndex]) == false)
        {
            var newStructure = Instantiate(Structurs[structureIndex].gameObject);
            newStructure.transform.SetParent(StructureRoot);

            // These are the footprint sizes in world units along x and z; facing left or right
            // swaps them. Example: size (6,8) facing up with start cell (10,106) gives a position
            // of (20+3, 0.999, 212+4) = (23, 0.999, 216).
            float vx = (vec.x == 0) ? Structurs[structureIndex].size.x : Structurs[structureIndex].size.y;
            float vy = (vec.x == 0) ? Structurs[structureIndex].size.y : Structurs[structureIndex].size.x;
            newStructure.transform.localPosition = new Vector3(startx * 2 + (vx / 2), 0.999f, starty * 2 + (vy / 2));

            float agl = 0f;
            // Down keeps rotation 0; up is 180, right 270 and left 90 degrees about y.
            if (vec == Vector2.up)
            {
                agl = 180f;
            }
            if (vec == Vector2.right)
            {
                agl = 270f;
            }
            if (vec == Vector2.left)
            {
                agl = 90f;
            }
            newStructure.transform.rotation = Quaternion.Euler(0, agl, 0);

            // Cells are claimed before the next placement, so later SpaceCheck calls see them as
            // taken.
            HousePrint(startx, starty, vec, Structurs[structureIndex], structureIndex);

            //親取得
            var parentTransform = AskStructureParent(structureIndex, startx * 2, starty * 2);
            newStructure.transform.SetParent(parentTransform);

            // Example: a 6 by 8 house along a horizontal road returns 3; along a vertical road it
            // returns 4.
            return (vec.x == 0) ? (int)Structurs[structureIndex].size.x / 2 : (int)Structurs[structureIndex].size.y / 2;
        }
        return 0;
    }

    /// <summary>
    /// Returns true when the footprint is blocked, either because part of it is outside the grid or
    /// because a cell is not 0. Sizes are halved to get cells, and when facing left or right,
    /// size.y runs along x. HousePrint uses the same dimensions, so the cells checked are exactly
    /// the cells later claimed.
    /// </summary>
    private bool SpaceCheck(int startx, int starty, Vector2 vec, StructureBase structur)
    {
        int x = (int)structur.size.x / 2;
        int y = (int)structur.size.y / 2;

        if (vec.x != 0)
        {
            x = (int)structur.size.y / 2;
            y = (int)structur.size.x / 2;
        }
        if (startx + x >= map.Count) return true;
        if (startx < 0) return true;
        if (starty < 0) return true;
        if (starty + y >= map[startx].Count) return true;

        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                if (map[startx + i][starty + j] != 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private void AkitiUme()
    {
        // Fills what is left: every cell still 0 after roads, strips and roadside houses gets one
        // filler attempt facing up, scanning x outer and y inner. Cells claimed by an earlier
        // filler are no longer 0 and are skipped.
        for (int i = 0; i < map.Count; i++)
        {
            for (int j = 0; j < map[i].Count; j++)
            {
                if (map[i][j] == 0)
                {
                    SpawnChaos(i, j, Vector2.up, 1);
                }
            }
        }
    }

    private void SpawnChaos(int startx, int starty, Vector2 vec, int challangeNum)
    {
        // Makes up to challangeNum attempts and stops at the first one that places something. Each
        // attempt picks a house with a 98 in 100 chance, otherwise an accessory.
        int limit = challangeNum;
        while (limit > 0)
        {
            limit--;
            int a = UnityEngine.Random.Range(0, 100);
            int eject = 0;
            if (a < 98)
            {
                eject = SpawnHouse(startx, starty, vec);
            }
            else
            {
                eject = SpawnAcc(startx, starty, vec);
            }
            if (eject > 0)
            {
                break;
            }
        }
    }

    //0で失敗
    private int SpawnAcc(int startx, int starty, Vector2 vec)
    {
        // Uses the same placement rules as SpawnHouse but draws from accesory. The object stays
        // under StructureRoot instead of moving to a chunk parent.
        int structureIndex = UnityEngine.Random.Range(0, accesory.Count);
        if (vec.y < 0)
        {
            starty = starty - (int)(accesory[structureIndex].size.y / 2);
        }
        if (vec.x < 0)
        {
            startx = startx - (int)(accesory[structureIndex].size.y / 2);
        }

        if (SpaceCheck(startx, starty, vec, accesory[structureIndex]) == false)
        {
            var newStructure = Instantiate(accesory[structureIndex].gameObject);
            newStructure.transform.SetParent(StructureRoot);

            float vx = (vec.x == 0) ? accesory[structureIndex].size.x : accesory[structureIndex].size.y;
            float vy = (vec.x == 0) ? accesory[structureIndex].size.y : accesory[structureIndex].size.x;
            newStructure.transform.localPosition = new Vector3(startx * 2 + (vx / 2), 0.999f, starty * 2 + (vy / 2));

            float agl = 0f;
            if (vec == Vector2.up)
            {
                agl = 180f;
            }
            if (vec == Vector2.right)
            {
                agl = 270f;
            }
            if (vec == Vector2.left)
            {
                agl = 90f;
            }
            newStructure.transform.rotation = Quaternion.Euler(0, agl, 0);

            HousePrint(startx, starty, vec, accesory[structureIndex], structureIndex);

            return (vec.x == 0) ? (int)accesory[structureIndex].size.x / 2 : (int)accesory[structureIndex].size.y / 2;
        }
        return 0;
    }

    private bool HousePrint(int startx, int starty, Vector2 vec, StructureBase structur, int index)
    {
        // Writes load+1+index into every footprint cell. The loops match SpaceCheck, so the
        // footprint must pass SpaceCheck first for the writes to stay in range. The method always
        // returns false.
        int x = (int)structur.size.x / 2;
        int y = (int)structur.size.y / 2;

        if (vec.x != 0)
        {
            x = (int)structur.size.y / 2;
            y = (int)structur.size.x / 2;
        }

        for (int i = 0; i < x; i++)
        {
            for (int j = 0; j < y; j++)
            {
                map[startx + i][starty + j] = (int)MapType.load + 1 + index;
            }
        }
        return false;
    }

    void ConbineHouseMesh()
    {
        for (int i = 0; i < StructureObjectList.Count; i++)
        {
            for (int j = 0; j < StructureObjectList.Count; j++)
            {
                for (int k = 0; k < StructureObjectList.Count; k++)
                {
                }
            }
        }
    }

    void CheckLoadCrossPoint()
    {
    }

    void CombineMesh(Transform fieldParent, Material mat, bool isDestroy = true)
    {
        // Merges the tile meshes under fieldParent into one mesh on fieldParent, with the given
        // material and a convex MeshCollider that shares the mesh. Vertices are baked with each
        // tile's localToWorldMatrix, so they are in world space; the parent is therefore reset to
        // local zero afterwards.
        MeshFilter filter = CheckParentComponent<MeshFilter>(fieldParent.gameObject);
        MeshRenderer renderr = CheckParentComponent<MeshRenderer>(fieldParent.gameObject);


        MeshFilter[] meshFilters = fieldParent.GetComponentsInChildren<MeshFilter>();
        List<MeshFilter> meshFilterList = new List<MeshFilter>();
        // Index 0 is skipped because GetComponentsInChildren lists the parent's own MeshFilter
        // first, and that filter was added just above.
        for (int i = 1; i < meshFilters.Length; i++)
        {
            meshFilterList.Add(meshFilters[i]);
        }

        CombineInstance[] combine = new CombineInstance[meshFilterList.Count];
        for (int i = 0; i < meshFilterList.Count; ++i)
        {
            combine[i].mesh = meshFilterList[i].sharedMesh;
            combine[i].transform = meshFilterList[i].transform.localToWorldMatrix;

            // Destroy only takes effect after the current frame, so the tile is hidden now to keep
            // it from drawing alongside the merged mesh.
            meshFilterList[i].gameObject.SetActive(false);
            if (isDestroy == true)
            {
                Destroy(meshFilterList[i].gameObject);
            }

        }

        filter.mesh = new Mesh();
        filter.mesh.CombineMeshes(combine);

        renderr.material = mat;

        MeshCollider meshCollider = CheckParentComponent<MeshCollider>(fieldParent.gameObject);
        meshCollider.sharedMesh = filter.mesh;
        meshCollider.convex = true;

        fieldParent.gameObject.SetActive(true);
        fieldParent.transform.localPosition = Vector3.zero;
        fieldParent.gameObject.layer = 0;
    }

    T CheckParentComponent<T>(GameObject obj) where T : UnityEngine.Component
    {
        // Returns the existing component of type T on obj, adding one if it is missing.
        T component = obj.GetComponent<T>();
        if (component == null)
        {
            component = obj.AddComponent<T>();
        }
        return component;
    }

    public void OnPressedRemoveButton()
    {

    }

    void RemoveMeshes(GameObject obj)
    {
        // Destroys every component on obj except its Transform, leaving an empty object in the
        // hierarchy.
        Component[] components = obj.GetComponents<Component>();
        foreach (Component comp in components)
        {
            if (comp.GetType() != typeof(Transform))
            {
                Destroy(comp);
            }
        }
    }

    private List<V_Load> ShuffleLoad(List<V_Load> list)
    {
        //Fisher-Yates Shuffle
        int n = list.Count;

        while (n > 1)
        {
            n--;
            int k = UnityEngine.Random.Range(0, n + 1); // 毎回のランダムな値を生成
            V_Load value = list[k];   // ランダムで選ばれた配列の要素をswapで使うため格納
            list[k] = list[n];        // 最後から変数「n」番目の要素をランダムに選んだ「k」番目に代入
            list[n] = value;          // swapで「k」番目に格納した値を「n」番目に代入
        }

        return list;
    }
}
