/*
 * Surrounds a followed transform with a cube of small camera-facing quads that drift against the
 * player's motion and wrap around the cube's faces. Awake builds one material per texture, one
 * shared quad mesh and particleCount child objects, but only when _transformToFollow is set. Each
 * Update recentres this object on the followed transform, turns every quad toward it, moves it by
 * the negated player velocity plus its own drift, and wraps any axis that leaves the cube to the
 * opposite face. Start cuts _diameter from 30 to 15 after Awake has already scattered the quads
 * using 30.
 */
using UnityEngine;

public class PlanktonSystem : MonoBehaviour {
	/// <summary>
	/// Read only in CreatePlankton, so changing it after Awake adds or removes nothing.
	/// </summary>
	public int particleCount = 1;

    // Particle size
	public float particleSize = 1;
    // Box size
    private float _diameter = 30;

	public Vector3 startSpeed = Vector3.zero;

    public float rotationSpeed = 1;

    /// <summary>
    /// Both the point the cube follows and the target each quad faces; without it Awake creates no
    /// quads.
    /// </summary>
    [SerializeField]
    private Transform _transformToFollow;

    // Array with plankton
    private Plankton[] _plankton;

    /// <summary>
    /// Direction is the fixed per-frame drift added to every move in Update.
    /// </summary>
    private class Plankton {
        public Transform  Transform;
        public Vector3    Position   { get; set; }
        public Vector3    Direction  { get; set; }
    }

    // Material
    [SerializeField]
    private Shader _planktonShader;
    [SerializeField]
    private Material[] _planktonMaterials;
    [SerializeField]
    private Texture2D[] _planktonTextures;

    /// <summary>
    /// Fetched in Start and queried every Update for the velocity the quads move against.
    /// </summary>
    private PlayerMovement _playerMovement;
    private Transform _transform;

    void Awake() {
        _transform = GetComponent<Transform>();
        if (_transformToFollow) {
            CreatePlankton();
        }
    }

    void Start() {
        _playerMovement = Singleton<PlayerMovement>.Instance;
        // Awake already placed quads inside a sphere of radius 15; from here the wrap test uses a
        // half-width of 7.5, so outlying quads get pulled in within their first frames.
        _diameter = 15f;
    }

	void CreatePlankton() {
        // Any serialized materials are replaced: one new material per texture, same index, all
        // using _planktonShader.
        _planktonMaterials = new Material[_planktonTextures.Length];
        for (int i = 0; i < _planktonMaterials.Length; i++) {
            _planktonMaterials[i] = new Material(_planktonShader);
            _planktonMaterials[i].SetTexture("_MainTex", _planktonTextures[i]);
        }
        //Mesh
        Mesh mesh = CreateMesh();

        _plankton = new Plankton[particleCount];

        for (int i=0; i<particleCount; i++) {
            GameObject particleGameObject = new GameObject();
            // Copying the layer lets cameras and culling treat the quads like this object.
            particleGameObject.layer = gameObject.layer;
            particleGameObject.name = "[" + i + "]Plankton";

            MeshRenderer renderer = particleGameObject.AddComponent<MeshRenderer>();
            // Random.Range with int bounds excludes the upper bound, so every material index can
            // be picked; sharedMaterial keeps all quads on the few created materials.
            renderer.sharedMaterial = _planktonMaterials[Random.Range(0, _planktonMaterials.Length)];
            renderer.castShadows = false;
            renderer.receiveShadows = false;

            MeshFilter meshFilter = particleGameObject.AddComponent<MeshFilter>();
            // Every quad gets the same mesh object built once above.
            meshFilter.mesh = mesh;

            _plankton[i] = new Plankton();

            _plankton[i].Transform = particleGameObject.GetComponent<Transform>();
            _plankton[i].Transform.parent = _transform;
            // Set as a world position after parenting, within radius _diameter / 2, which is 15
            // here because Start has not run yet.
            _plankton[i].Transform.position = Random.insideUnitSphere * (_diameter / 2f);
            // Random direction of length 0.005 added every frame, so at 60 frames per second a
            // quad drifts about 0.3 units per second.
            _plankton[i].Direction = Random.onUnitSphere * 0.005f + new Vector3(0f, 0f, 0f);
        }
    }

	/// <summary>
	/// Builds a single quad from the origin to (particleSize, particleSize) in the XY plane, so its
	/// pivot is a corner rather than the centre.
	/// </summary>
	Mesh CreateMesh() {
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[4];
        vertices[0] = new Vector3(0, 0, 0);
        vertices[1] = new Vector3(particleSize, 0, 0);
        vertices[2] = new Vector3(0, particleSize, 0);
        vertices[3] = new Vector3(particleSize, particleSize, 0);
 
        int[] tri = new int[6];
        // Triangles 0,2,1 and 2,3,1 share the edge between vertices 2 and 1.
        tri[0] = 0;
        tri[1] = 2;
        tri[2] = 1;
        tri[3] = 2;
        tri[4] = 3;
        tri[5] = 1;
 
        Vector3[] normals = new Vector3[4];
        normals[0] = -Vector3.forward;
        normals[1] = -Vector3.forward;
        normals[2] = -Vector3.forward;
        normals[3] = -Vector3.forward;
 
        Vector2[] uv = new Vector2[4];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(1, 0);
        uv[2] = new Vector2(0, 1);
        uv[3] = new Vector2(1, 1);

        mesh.vertices = vertices;
        mesh.normals = normals;
        mesh.triangles = tri;
        mesh.uv = uv;

        // Flip mesh normals
        Vector3[] normals2 = mesh.normals;
        for (int n=0; n<normals2.Length; n++) {
            normals2[n] = -normals2[n];
        }
        mesh.normals = normals2;
 
        // Flip triangles
        for (int m=0; m<mesh.subMeshCount; m++) {
            int[] triangles = mesh.GetTriangles(m);
 
            // Swapping the first two indices reverses each triangle's winding, so the visible side
            // moves to +Z along with the normals, the axis LookAt aims at the followed transform.
            for (int i=0; i<triangles.Length; i+=3) {
                int temp = triangles[i + 0];
                triangles[i + 0] = triangles[i + 1];
                triangles[i + 1] = temp;
            }
 
            mesh.SetTriangles(triangles, m);
        }

        return mesh;
    }

    void Update() {
        // The cube is recentred every frame, so wrapping is measured in local space around the
        // target.
        _transform.position = _transformToFollow.position;

        // Applied directly as a per-frame offset in world space, not scaled by frame time.
        Vector3 translation = _playerMovement.GetVelocity();

        float halfDiameter = _diameter / 2f;
        for (int i = 0; i < _plankton.Length; i++) {
            // Plankton looks at the camera
            _plankton[i].Transform.LookAt(_transformToFollow);
            // Plankton translates in oposite direction of camera movement
            _plankton[i].Transform.Translate((-translation) + _plankton[i].Direction, Space.World);
            // Is plankton off box ?
            // Off right or left
            if (_plankton[i].Transform.localPosition.x > halfDiameter) {
                // With halfDiameter 7.5, a quad at x 7.6 jumps to -7.4, keeping its spacing
                // relative to the others.
                _plankton[i].Transform.localPosition -= new Vector3(_diameter, 0, 0);
            }
            else if (_plankton[i].Transform.localPosition.x < -halfDiameter) {
                _plankton[i].Transform.localPosition += new Vector3(_diameter, 0, 0);
            }
            // Off under or above
            if (_plankton[i].Transform.localPosition.y > halfDiameter) {
                // Same one-diameter wrap on the vertical axis.
                _plankton[i].Transform.localPosition -= new Vector3(0, _diameter, 0);
            }
            else if (_plankton[i].Transform.localPosition.y < -halfDiameter) {
                _plankton[i].Transform.localPosition += new Vector3(0, _diameter, 0);
            }
            // Off behind or front
            if (_plankton[i].Transform.localPosition.z > halfDiameter) {
                // Same one-diameter wrap on depth.
                _plankton[i].Transform.localPosition -= new Vector3(0, 0, _diameter);
            }
            else if (_plankton[i].Transform.localPosition.z < -halfDiameter) {
                _plankton[i].Transform.localPosition += new Vector3(0, 0, _diameter);
            }
        }
    }
}
