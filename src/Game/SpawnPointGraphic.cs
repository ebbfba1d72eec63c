/*
 * Draws a spawn-point marker as one mesh of five quads: a fixed square of half a grid cell and
 * four squares that grow from the centre and fade, each a quarter pulse behind the previous one.
 * The constructor builds indices, UVs and the fixed square once. Then doUpdate advances the time
 * and updateMesh rewrites the four growing squares before re-uploading all arrays.
 */
using UnityEngine;
using Gfx;
using Math;
using Util;

namespace Game {
  public class SpawnPointGraphic : Graphic {
    public static readonly byte SPAWN_POINT_ALPHA = 84;
    public static readonly Color32 SPAWN_POINT_COLOR = Util.ColorUtil.RED.CreateColor(0.25f);
    public static readonly Color32 BASE_SPAWN_COLOR = SPAWN_POINT_COLOR;

    private const int NUMBER_OF_SQUARES = 4;
    /// <summary>
    /// Five quads of four vertices and six indices: the fixed square plus NUMBER_OF_SQUARES
    /// animated ones.
    /// </summary>
    private const int VERTEX_COUNT = 20;
    private const int TRI_INDEX_COUNT = 30;
    private const float PULSE_TIME = 0.75f;
    /// <summary>
    /// A quarter of PULSE_TIME, so the four animated squares are evenly staggered across one pulse.
    /// </summary>
    private const float SQUARE_SIZE_INCREMENT = 0.1875f;

    private Mesh mesh_;
    private float halfsize_;
    private float totalTime_;

    private Vector2[] uvs_;
    private int[] indices_;
    private Color32[] colors_;
    private Vector3[] vertices_;

    public SpawnPointGraphic() {
      totalTime_ = 0.0f;
      halfsize_ = Game.HALF_GRID_CELL_SIZE;

      if (EditorUtilWrapper.IN_GAME_MODE) {
        gameObj_ = new GameObject("SpawnPointGraphic", typeof(MeshRenderer), typeof(MeshFilter));
        Renderer renderer = gameObj_.GetComponent<Renderer>();
        MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
        mesh_ = meshFilter.mesh;
        renderer.sharedMaterial = VectorArt.WHITE_MATERIAL;

        uvs_ = new Vector2[VERTEX_COUNT];
        vertices_ = new Vector3[VERTEX_COUNT];
        colors_ = new Color32[VERTEX_COUNT];
        indices_ = new int[TRI_INDEX_COUNT];

        int vertIndex = 0;
        int indIndex = -1;
        int uvIndex = -1;
        // Each quad's triangles are (0,1,2) and (1,3,2) relative to its first vertex; the first
        // quad uses vertices 0 to 3, the last 16 to 19.
        for (int i = 0; i < NUMBER_OF_SQUARES + 1; ++i) {
          int index = i * 4;
          // -- triangles
          indices_[++indIndex] = index;      // 0
          indices_[++indIndex] = index + 1;  // 1
          indices_[++indIndex] = index + 2;  // 2
                                 
          indices_[++indIndex] = index + 1;  // 1
          indices_[++indIndex] = index + 3;  // 3
          indices_[++indIndex] = index + 2;  // 2
          
          uvs_[++uvIndex] = Vector2Util.ZERO; // 0: (0,0)
          uvs_[++uvIndex] = Math.Vector2Util.UNIT_X; // 1: (1,0)
          uvs_[++uvIndex] = Math.Vector2Util.UNIT_Y; // 2: (0,1)
          uvs_[++uvIndex] = Math.Vector2Util.ONE; // 3: (1,1)
        }

        // configure initial values
        int color = 0;
        // Vertices 0 to 3 form the fixed square; updateMesh never rewrites them.
        colors_[color] = BASE_SPAWN_COLOR;
        vertices_[color] = Math.Vector2Util.NEG_ONE * halfsize_;

        colors_[++color] = BASE_SPAWN_COLOR;
        vertices_[color] = Math.Vector2Util.XOR * halfsize_;

        colors_[++color] = BASE_SPAWN_COLOR;
        vertices_[color] = Math.Vector2Util.NEG_XOR * halfsize_;

        colors_[++color] = BASE_SPAWN_COLOR;
        vertices_[color] = Math.Vector2Util.ONE * halfsize_;

        updateMesh();
        setGameObject(gameObj_);
      }
    }

    /// <summary>
    /// The arrays are cloned, so updateMesh on the copy leaves the source's vertex data unchanged.
    /// </summary>
    public SpawnPointGraphic(SpawnPointGraphic o) : base(o) {
      this.totalTime_ = o.totalTime_;
      this.halfsize_ = o.halfsize_;

      if (EditorUtilWrapper.IN_GAME_MODE) {
        gameObj_ = getGameObject();
        MeshFilter meshFilter = gameObj_.GetComponent<MeshFilter>();
        this.mesh_ = meshFilter.mesh;
        uvs_ = o.uvs_.Clone() as Vector2[];
        vertices_ = o.vertices_.Clone() as Vector3[];
        colors_ = o.colors_.Clone() as Color32[];
        indices_ = o.indices_.Clone() as int[];
        updateMesh();
      }
    }

    protected override void doUpdate(float elapsedTime) {
      totalTime_ += elapsedTime;
      updateMesh();
    }

    private void updateMesh() {
      // progress begins in [0, 0.1875) and gains SQUARE_SIZE_INCREMENT per square, so progress /
      // PULSE_TIME is each square's size fraction in [0, 1); alpha holds to half size, then drops
      // to zero. At totalTime_ 0.3 the first square is 0.1 of halfsize_ at full alpha, the last
      // 0.85 with alpha 84 × 0.3 ≈ 25.
      float progress = (totalTime_ % PULSE_TIME) / 4f;

      Color32 tempColor = SPAWN_POINT_COLOR;
      // Starts at 3 because the pre-increment writes the animated squares into vertices 4 to 19.
      int color = 3;
      int i = 0;

      for (; i < NUMBER_OF_SQUARES; ++i) {
        float currSize = progress / PULSE_TIME * halfsize_;
        tempColor.a = (byte)(SPAWN_POINT_ALPHA *
                  UnityEngine.Mathf.Clamp01(2f - 2f * progress / PULSE_TIME));

        vertices_[++color] = currSize * Math.Vector2Util.NEG_ONE;
        colors_[color] = tempColor;

        vertices_[++color] = currSize * Math.Vector2Util.XOR;
        colors_[color] = tempColor;

        vertices_[++color] = currSize * Math.Vector2Util.NEG_XOR;
        colors_[color] = tempColor;

        vertices_[++color] = currSize * Math.Vector2Util.ONE;
        colors_[color] = tempColor;

        progress += SQUARE_SIZE_INCREMENT;
      }

      mesh_.Clear();
      mesh_.vertices = vertices_;
      mesh_.triangles = indices_;
      mesh_.uv = uvs_;
      mesh_.colors32 = colors_;
    }

    public override System.Object Clone() {
      return new SpawnPointGraphic(this);
    }
  }
}
