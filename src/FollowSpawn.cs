/*
 * Streams scattered scenery around the player on a 3×3 lattice of 20-unit cells. CreateGrid builds
 * the nine cell holders, places the middle one at the saved or default centre and starts
 * CheckPlayerPosition on a repeating timer. When the player leaves the centre cell, the array
 * slots shift so that cell becomes the centre; cells that fall off one edge are emptied and wrap
 * to the opposite edge, and UpdateGridPositions moves every cell around the new centre and refills
 * the emptied ones. CreateGridObjects seeds its random generator from each cell's position, so a
 * cell refilled at the same spot gets the same layout. Only the centre position is saved.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using System;
using Prinelix.Events;

public class FollowSpawn : Singleton<FollowSpawn>, ISaveable {

    /// <summary>
    /// When false, spawn rules flagged as grass are skipped; it is refreshed from the graphics
    /// options only when OptionsAppliedEvent arrives.
    /// </summary>
    private bool _grass = true;
    
    private const int GRID_SIZE = 3;    //If changing a grid sizes, be sure to update positioning and checking.

    /// <summary>
    /// Width of one cell in world units. The ±10 offsets in the player check and the spawn code are
    /// half of this written as literals, so they must change with it.
    /// </summary>
    private const int GRID_DIMENSION = 20;

    /// <summary>
    /// Position given to the centre cell when the grid is built.
    /// </summary>
    private Vector3 _centerGridPos = Vector3.zero;

    /// <summary>
    /// Indexed [x, z]. First index 0 lies 20 units toward -X and 2 toward +X; second index 0 lies
    /// 20 units toward +Z and 2 toward -Z. Slot [1, 1] holds the centre cell that every other
    /// position is derived from.
    /// </summary>
    private SpawnGrid[,] _spawnGrids;

    [SerializeField]
    private BiomeGrid[] GridObjects2;

    [SerializeField, HideInInspector]
    private GridObject[] GridObjects;

    /// <summary>
    /// Re-created for each cell in CreateGridObjects. The sequence of draws decides the layout, so
    /// adding, removing or reordering a Next call changes every cell's scenery.
    /// </summary>
    private System.Random _spawnSeed;

    private Transform _player;

    private Transform _transform;
    
	void Start () {
        _player = GameObject.FindWithTag("Player").transform;
        
        _transform = transform;
        // Zeroing the root keeps the world-to-local conversion in CreateGridObjects from shifting
        // spawned objects, and gives every cell a Y of 0.
        _transform.position = Vector3.zero;
        // The new game's start; Load supplies the saved centre instead.
        _centerGridPos = new Vector3(60, _transform.position.y, -60);

        if (!LevelLoader.IsLoading)
        {
            // Otherwise the grid is built once the world is generated.
            CreateGrid();
        }
        else
        {
            Singleton<StrandedWorld>.Instance.WorldGenerated += CreateGrid;
            // Only this branch listens for option changes, so on a new game _grass keeps its
            // initial true.
            EventManager.AddListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
        }
	}

    void OnDestroy()
    {
        // The existence check lets teardown proceed when StrandedWorld has already been destroyed.
        if (Singleton<StrandedWorld>.Instance)
        {
            Singleton<StrandedWorld>.Instance.WorldGenerated -= CreateGrid;            
        }
        EventManager.RemoveListener<OptionsAppliedEvent>(EventManager_OptionsApplied);
    }

    private void EventManager_OptionsApplied(OptionsAppliedEvent e)
    {
        LoadOptions();
    }

    private void LoadOptions()
    {
        // Grass spawns only when the option is exactly ON; the new value affects cells filled
        // after this, not cells already populated.
        _grass = Options.GraphicsSettings.Grass == Quality_OFF_ON.ON;
    }

    /// <summary>
    /// Creates nine cells, each with a Combine holder for objects to be merged and an Objects
    /// holder for the rest. Every cell starts with CanGenerate set, so the first
    /// UpdateGridPositions fills all nine.
    /// </summary>
    private void CreateGrid()
    {
        _spawnGrids = new SpawnGrid[GRID_SIZE, GRID_SIZE];

        //Build empty game objects for parenting. Center grid is the starting point.
        for (int x = 0; x < GRID_SIZE; x++)
        {
            for (int y = 0; y < GRID_SIZE; y++)
            {
                //Grid positions should grow in the negative direction. All grids start at 0,0. Starting positions update when checking player position.
                Transform grid = new GameObject("Spawn_Grid_" + x + "_" + y).transform;
                grid.parent = _transform;
                grid.gameObject.layer = gameObject.layer;

                _spawnGrids[x, y] = new SpawnGrid(grid);                

                Transform combine = new GameObject(grid.name + "_" + "Combined").transform;
                combine.parent = grid.transform;
                _spawnGrids[x, y].Combine = combine;


                Transform objects = new GameObject(grid.name + "_" + "Objects").transform;
                objects.parent = grid.transform;
                _spawnGrids[x, y].Objects = objects;

                _spawnGrids[x, y].CanGenerate = true;
            }
        }

        //Center grid position should be the starting position of the island.
        _spawnGrids[1, 1].Grid.position = _centerGridPos;
       
        // The timer calls CheckPlayerPosition by name, first after one second and then every 0.01
        // s, so renaming that method stops the streaming. UpdateGridPositions must run after the
        // centre is placed because the other eight cells are positioned from it.
        InvokeRepeating("CheckPlayerPosition", 1, 0.01f);
        UpdateGridPositions();
    }


    /// <summary>
    /// Example: a player found in slot [2, 1] gives xShift -1. Cell [2, 1] moves into [1, 1],
    /// column 1 moves to column 0, and column 0 maps to -1. That column is emptied and wraps to
    /// column 2, where UpdateGridPositions places it 20 units beyond the new centre and refills it.
    /// </summary>
    private void CheckPlayerPosition()
    {
        //Check to see what grid the player is in. Determin its position relative to the center grid. Shift grids around to represent their new position. 8 grids active at all times.
        //Set CanGenerate to true on any grids that do not exist and need to be filled.
        //All checks are relative to the actual grid position. Grids will be offest by plus or minus 10 on each side.
        if (_spawnGrids[2, 2] == null)
        {
            return;
        }

        Vector3 playerPos = _player.position;
        SpawnGrid activeGrid = null;
        int xShift = 0;
        int yShift = 0;

        for (int x = 0; x < GRID_SIZE; x++)
        {
            for (int y = 0; y < GRID_SIZE; y++)
            {
                Vector3 gridPos = _spawnGrids[x, y].Grid.position;
                if (playerPos.x >= (gridPos.x - 10) && playerPos.x <= (gridPos.x + 10) && playerPos.z >= (gridPos.z - 10) && playerPos.z <= (gridPos.z + 10))
                {
                    activeGrid = _spawnGrids[x, y];
                    // The shift is the step from the matched slot to the centre slot: slot 0 gives
                    // +1, slot 1 gives 0, and slot 2 gives -1.
                    xShift = 1 - x;
                    yShift = 1 - y;
                    break;
                }
            }
        }

        // A player outside every cell leaves activeGrid null, which also counts as a move. The
        // shift is 0, so cells keep their slots, but all are emptied and the centre cell moves to
        // the lattice point nearest the player.
        bool recentre = activeGrid == null;
        if (activeGrid != _spawnGrids[1, 1])
        {
            //Player grid is dirty. Move all grid objects to new slots.
            SpawnGrid[,] shiftedGrid = new SpawnGrid[GRID_SIZE, GRID_SIZE];
            for (int x = 0; x < GRID_SIZE; x++)
            {
                for (int y = 0; y < GRID_SIZE; y++)
                {
                    int newX = x + xShift;
                    int newY = y + yShift;

                    // An emptied cell gets CanGenerate, so UpdateGridPositions refills it at its
                    // new spot. Cells not emptied keep their scenery.
                    if (recentre || newX < 0 || newX > (GRID_SIZE - 1) || newY < 0 || newY > (GRID_SIZE - 1))
                    {
                        //Grids to be removed.
                        int objectCount = _spawnGrids[x, y].Objects.childCount;
                        for (int i = 0; i < objectCount; i++)
                        {
                            ObjectPoolManager.DestroyPooled(_spawnGrids[x, y].Objects.GetChild(0).gameObject);
                        }

                        int combineCount = _spawnGrids[x, y].Combine.childCount;
                        for (int i = 0; i < combineCount; i++)
                        {
                            GameObject combined = _spawnGrids[x, y].Combine.GetChild(0).gameObject;
                            // Merged meshes were made with new Mesh in CombineObjects, so their
                            // mesh is destroyed before the object goes back to the pool. Other
                            // pooled scenery keeps its shared mesh.
                            if (combined.name.Contains("_Combined"))
                            {
                                Destroy(combined.GetComponent<MeshFilter>().sharedMesh);
                            }
                            ObjectPoolManager.DestroyPooled(combined);
                        }

                        _spawnGrids[x, y].CanGenerate = true;
                    }

                    // Shifts are at most one step, so -1 wraps to 2 and 3 wraps to 0.
                    if (newX < 0)
                    {
                        newX = GRID_SIZE - 1;
                    }
                    else if (newX > (GRID_SIZE - 1))
                    {
                        newX = 0;
                    }

                    if (newY < 0)
                    {
                        newY = GRID_SIZE - 1;
                    }
                    else if (newY > (GRID_SIZE - 1))
                    {
                        newY = 0;
                    }

                    // With a shift of -1, 0 or +1 each old slot maps to a different new slot.
                    // shiftedGrid ends up full and no cell is lost.
                    shiftedGrid[newX, newY] = _spawnGrids[x, y];

                    // Names follow the new slot so the hierarchy matches the array.
                    _spawnGrids[x, y].Grid.gameObject.name = "Spawn_Grid_" + newX + "_" + newY;
                }
            }

            _spawnGrids = shiftedGrid;
            if (recentre)
            {
                Vector3 centre = _spawnGrids[1, 1].Grid.position;
                // Snaps the centre to the lattice point nearest the player along the 20-unit steps
                // from its old position. Example: centre x 60 and player x 105 give (105 - 60) /
                // 20 = 2.25, which rounds to 2, so the new centre x is 100.
                _spawnGrids[1, 1].Grid.position = new Vector3(centre.x + Mathf.Round((playerPos.x - centre.x) / GRID_DIMENSION) * GRID_DIMENSION, centre.y, centre.z + Mathf.Round((playerPos.z - centre.z) / GRID_DIMENSION) * GRID_DIMENSION);
            }
            UpdateGridPositions();
        }
    }

    /// <summary>
    /// After a shift, each kept cell's new slot works out to its old world position, so its scenery
    /// stays in place. Only emptied cells really move and are then filled by the loop below.
    /// </summary>
    private void UpdateGridPositions()
    {
        //Top row of grid
        _spawnGrids[0, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[0, 1].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z);
        _spawnGrids[0, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x - GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);

        //Center row of grid
        _spawnGrids[1, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x, _transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[1, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x, _transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);

        //Bottom row of grid
        _spawnGrids[2, 0].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z + GRID_DIMENSION);
        _spawnGrids[2, 1].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z);
        _spawnGrids[2, 2].Grid.position = new Vector3(_spawnGrids[1, 1].Grid.position.x + GRID_DIMENSION, _transform.position.y, _spawnGrids[1, 1].Grid.position.z - GRID_DIMENSION);

        for (int x = 0; x < GRID_SIZE; x++)
        {
            for (int y = 0; y < GRID_SIZE; y++)
            {
                if (_spawnGrids[x, y].CanGenerate)
                {
                    CreateGridObjects(_spawnGrids[x, y]);
                }
            }
        }
    }

    /// <summary>
    /// Clears CanGenerate first, then seeds from the cell's angle about the origin plus its
    /// distance from it. Example: a cell at (60, 0, -60) has angle -45 and distance about 84.85.
    /// Their sum, 39.85, is truncated to 39, so the seed is WORLD_SEED + 39.
    /// </summary>
    private void CreateGridObjects(SpawnGrid grid)
    {
        grid.CanGenerate = false;


        Vector3 islandCenter = Vector3.zero;
        Vector3 gridPosition = new Vector3(grid.Grid.position.x, 0, grid.Grid.position.z);
        float angle = Mathf.Atan2(gridPosition.z - islandCenter.z, gridPosition.x - islandCenter.x) * 180f / (float)Math.PI;
        Vector3 centerOffset = islandCenter - grid.Grid.position;
        _spawnSeed = new System.Random(StrandedWorld.WORLD_SEED + (int)(angle + centerOffset.magnitude));

        foreach (BiomeGrid biome in GridObjects2)
        {
            foreach (GridObject gridObject in biome.biomeParameters)
            {
                // Skipped grass rules draw no random numbers, so turning grass off also changes
                // where later rules place their objects.
                if (!_grass && gridObject.grass)
                {
                    continue;
                }

                if (gridObject.cycleGrid)
                {
                    int spawned = 0;
                    // Scans a regular lattice from offset -10 to below +10 in steps of
                    // gridCheckDensity, which must be positive or the loop never advances. Once
                    // maxObjects are placed, the remaining points are passed over without drawing
                    // random numbers.
                    for (int x = 0; x < GRID_DIMENSION; x += gridObject.gridCheckDensity)
                    {
                        for (int z = 0; z < GRID_DIMENSION; z += gridObject.gridCheckDensity)
                        {
                            if (spawned >= gridObject.maxObjects)
                            {
                                continue;
                            }

                            Vector3 pos = grid.Grid.position + new Vector3(x - 10, 50, z - 10);

                            // The rotation is drawn before the rarity roll, so it is used up even
                            // when the point is rejected.
                            int nextRotation = _spawnSeed.Next(360);
                            // Next(100) gives 0 to 99, and the point is kept when the roll is at
                            // most rarity. Rarity 30 keeps 31 of 100 points, 0 keeps 1 in 100, and
                            // 99 or more keeps all of them.
                            if (_spawnSeed.Next(100) > gridObject.rarity)
                            {
                                continue;
                            }

                            RaycastHit hit;
                            // The ray starts 50 above the cell and runs 200 down, so only surfaces
                            // between Y 50 and -150 on the rule's layers are hit.
                            if (Physics.Raycast(pos, Vector3.down, out hit, 200, gridObject.rayCastMasks.value))
                            {
                                // Angle between the hit normal and straight up in degrees: 0 on
                                // flat ground, 90 on a vertical face. The height bounds test the
                                // world Y of the hit.
                                float angleSlope = Mathf.Acos(Vector3.Dot(hit.normal, Vector3.up)) * Mathf.Rad2Deg;
                                Vector3 hitPosition = hit.point;

                                if (angleSlope >= gridObject.minslope && angleSlope <= gridObject.maxslope && hitPosition.y >= gridObject.minHeight && hitPosition.y <= gridObject.maxHeight)
                                {
                                    hitPosition = _transform.worldToLocalMatrix.MultiplyPoint3x4(hitPosition);
                                    Vector3 normal = _transform.worldToLocalMatrix.MultiplyVector(hit.normal);
                                    // align blends upright (0) with the surface normal (1); the
                                    // default 0.5 tilts the object halfway.
                                    Vector3 vectorArlign = Vector3.Lerp(Vector3.up, normal, gridObject.align).normalized;
                                    Quaternion quat = Quaternion.FromToRotation(Vector3.up, vectorArlign);

                                    // Picks one prefab uniformly from objectsToSpawn, which must
                                    // not be empty.
                                    GameObject nextObject = ObjectPoolManager.CreatePooled(gridObject.objectsToSpawn[_spawnSeed.Next(gridObject.objectsToSpawn.Length)], hitPosition, quat);

                                    if (gridObject.randomYRotation)
                                    {
                                        nextObject.transform.Rotate(Vector3.up * (float)nextRotation);
                                    }
                                    // Objects of a combine rule go under the Combine holder so
                                    // CombineObjects can merge them.
                                    if (gridObject.combine)
                                    {
                                        nextObject.transform.parent = grid.Combine;
                                    }
                                    else
                                        nextObject.transform.parent = grid.Objects;

                                    spawned++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Random scatter makes maxObjects tries at integer offsets from -10 to 9 on
                    // each axis. Rejected rolls and missed rays still count as tries.
                    for (int i = 0; i < gridObject.maxObjects; i++)
                    {
                        Vector3 pos = grid.Grid.position + new Vector3(_spawnSeed.Next(-10, 10), 50, _spawnSeed.Next(-10, 10));
                        int nextRotation = _spawnSeed.Next(360);
                        if (_spawnSeed.Next(100) > gridObject.rarity)
                        {
                            continue;
                        }

                        RaycastHit hit;
                        // This branch casts 500 units rather than 200.
                        if (Physics.Raycast(pos, Vector3.down, out hit, 500, gridObject.rayCastMasks.value))
                        {
                            float angleSlope = Mathf.Acos(Vector3.Dot(hit.normal, Vector3.up)) * Mathf.Rad2Deg;
                            Vector3 hitPosition = hit.point;

                            if (angleSlope >= gridObject.minslope && angleSlope <= gridObject.maxslope && hitPosition.y >= gridObject.minHeight && hitPosition.y <= gridObject.maxHeight)
                            {
                                hitPosition = _transform.worldToLocalMatrix.MultiplyPoint3x4(hitPosition);
                                Vector3 normal = _transform.worldToLocalMatrix.MultiplyVector(hit.normal);
                                Vector3 vectorArlign = Vector3.Lerp(Vector3.up, normal, gridObject.align).normalized;
                                Quaternion quat = Quaternion.FromToRotation(Vector3.up, vectorArlign);

                                GameObject nextObject = ObjectPoolManager.CreatePooled(gridObject.objectsToSpawn[_spawnSeed.Next(gridObject.objectsToSpawn.Length)], hitPosition, quat);

                                if (gridObject.randomYRotation)
                                {
                                    nextObject.transform.Rotate(Vector3.up * (float)nextRotation);
                                }

                                // Objects from this branch go under Objects even when combine is
                                // set, so they are not merged.
                                nextObject.transform.parent = grid.Objects;
                            }
                        }
                    }
                }

                if (gridObject.combine)
                {
                    // The child count includes earlier merged meshes. For example, one merged mesh
                    // plus five new objects makes six children, which triggers merging of the
                    // five.
                    if (grid.Combine.childCount > 5)
                    {
                        CombineObjects(grid.Combine, gridObject.Name);
                    }
                }

            }
        }
    }




    /// <summary>
    /// Merges every unmerged child of the holder into one new object named after the rule plus
    /// "_Combined", then returns the originals to the pool. That suffix is how other methods tell
    /// merged meshes from scenery. The merged object uses the first object's material with shadows
    /// off, so every merged child is drawn with that one material.
    /// </summary>
    private void CombineObjects(Transform combinedParent, string objectName)
    {
        //Find and combine all objects with the combine checkbox enabled.
        System.Collections.Generic.List<GameObject> objectList = new System.Collections.Generic.List<GameObject>();

        foreach (Transform child in combinedParent)
        {
            if (child.name.Contains("_Combined"))
                continue;

            objectList.Add(child.gameObject);
        }


        if (objectList.Count == 0)
        {
            return;
        }

        Mesh combinedMesh = CombineMeshes(objectList);

        //InstantiateCombinedMeshParent
        GameObject combinedMeshParent = new GameObject(objectName + "_Combined");
        // Setting parent keeps the new object's world position at the origin, which is needed for
        // the world-space vertices from CombineMeshes to line up.
        combinedMeshParent.transform.parent = combinedParent;
        combinedMeshParent.gameObject.layer = Layers.TERRAIN_OBJECTS_DETAILS;
        MeshFilter meshFilter = combinedMeshParent.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = combinedMeshParent.AddComponent<MeshRenderer>();
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshFilter.mesh = combinedMesh;
        meshRenderer.sharedMaterial = objectList[0].GetComponent<Renderer>().sharedMaterial;

        for (int i = 0; i < objectList.Count; i++)
        {
            ObjectPoolManager.DestroyPooled(objectList[i]);
        }
    }


    /// <summary>
    /// Bakes each object's local-to-world matrix into its vertices, giving one mesh in world space;
    /// every object needs a MeshFilter.
    /// </summary>
    private Mesh CombineMeshes(System.Collections.Generic.List<GameObject> objects)
    {
        CombineInstance[] combine = new CombineInstance[objects.Count];
        for (int i = 0; i < objects.Count; i++)
        {
            combine[i].mesh = objects[i].GetComponent<MeshFilter>().mesh;
            combine[i].transform = objects[i].transform.localToWorldMatrix;
        }

        Mesh mesh = new Mesh();
        mesh.CombineMeshes(combine);

        return mesh;
    }

    /// <summary>
    /// Returns to the pool every spawned object whose pivot lies within radius of position, across
    /// all nine cells. The grid must already be built.
    /// </summary>
    public void ClearPatch(Vector3 position, float radius)
    {
        //Clears grass cutouts and other hidden objects that may be behind. Position is world position.

        SpawnGrid[,] sg = _spawnGrids;
        int spawnGridRankUBound = sg.GetUpperBound(0);
        int spawnGridRankUBound2 = sg.GetUpperBound(1);
        for (int x = sg.GetLowerBound(0); x <= spawnGridRankUBound; x++)
        {
            for (int z = sg.GetLowerBound(1); z <= spawnGridRankUBound2; z++)
            {

                SpawnGrid grid = sg[x, z];

                // This checks the spawned objects inside the Objects and Combined holders. Merged
                // meshes are kept.
                foreach (Transform holder in new Transform[] { grid.Objects, grid.Combine })
                {
                    // Walks the children from last to first, so an object that leaves the holder
                    // does not shift the ones still to be checked.
                    for (int i = holder.childCount - 1; i >= 0; i--)
                    {
                        Transform tran = holder.GetChild(i);
                        if (!tran.name.Contains("_Combined") && Vector3.Distance(tran.position, position) <= radius)
                        {
                            ObjectPoolManager.DestroyPooled(tran.gameObject);
                        }
                    }
                }
            }
        }
    }


    public JObject Save()
    {
        JObject obj = new JObject();

        // Only the centre cell's position is stored; the other cells and their scenery are rebuilt
        // from it.
        obj.AddField("CenterGridPos", JSerializer.Serialize(_spawnGrids[1, 1].Grid.position));

        return obj;
    }

    public void Load(JObject data)
    {
        // Without data, the new-game centre set in Start stays.
        if (data == null || data.IsNull())
        {
            return;
        }

        Vector3 pos = JSerializer.Deserialize<Vector3>(data.GetField("CenterGridPos"));

        // The world's loading raises WorldGenerated, which builds the grid around it.
        _centerGridPos = pos;
    }

    /// <summary>
    /// One lattice cell. Grid's position is the cell centre, Combine holds merge candidates and
    /// merged meshes, Objects holds unmerged scenery, and CanGenerate marks a cell waiting to be
    /// filled.
    /// </summary>
    private class SpawnGrid
    {
        public Transform Grid;
        public Transform Combine;
        public Transform Objects;
        public bool CanGenerate = true;

        public SpawnGrid(Transform grid)
        {
            Grid = grid;
        }
    }

    [Serializable]
    public class BiomeGrid
    {
        public string name;
        public bool allBiomes;
        public Zone.BiomeType _biome;
        public GridObject[] biomeParameters;
    }

    /// <summary>
    /// Spawn rule for one kind of scenery. Slopes are in degrees, heights are the world Y of the
    /// ray hit, maxObjects caps placements per cell, and rarity is the 0–99 roll threshold.
    /// </summary>
    [Serializable]
    public class GridObject
    {
        public string Name;
        public bool combine;
        /// <summary>
        /// At step 1 a cycleGrid scan tests all 400 points of a cell; at step 5 it tests 16
        /// (offsets 0, 5, 10 and 15 on each axis).
        /// </summary>
        public int gridCheckDensity = 1;
        public int maxObjects = 1;
        public float align = 0.5f;
        public float minslope = 0;
        public float maxslope = 90;
        public float minHeight = 0;
        public float maxHeight = 50;
        public GameObject[] objectsToSpawn;
        public LayerMask rayCastMasks;
        public bool cycleGrid;
        public int rarity;
        public bool randomYRotation;
        public bool grass;
    }
}
