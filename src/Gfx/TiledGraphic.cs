// A graphic drawn with a textured material: a line of a given width along a polygon's outline (the
// fake anti-aliased lines), or a box filled with a texture tiled across it from an offset.
using System.Collections.Generic;
using UnityEngine;
using Math;

namespace Gfx {

    public class TiledGraphic : Graphic {
        /// <summary>
        /// Textures one texel wide whose outer texels are clear, so the filtering fades the line's
        /// edges; the low resolution one fades over a larger share of the width.
        /// </summary>
        public static readonly Material FAKE_AA_MATERIAL = CreateFakeAAMaterial(8);
        public static readonly Material LOW_RES_FAKE_AA_MATERIAL = CreateFakeAAMaterial(4);

        /// <summary>
        /// A line of the width along the points, closed when there are more than two; u runs along
        /// the line and v across it.
        /// </summary>
        public TiledGraphic(List<Vector2> points, Material material, float width, Color color) {
            int n = points.Count;
            bool closed = n > 2;
            Vector2[] vertices = PolygonUtil.GetBorderVertices(points, width, closed);
            Vector2[] uvs = new Vector2[2 * n];
            Color32[] colors = new Color32[2 * n];
            int segments = closed ? n : n - 1;
            int[] indices = new int[6 * segments];
            float length = 0;
            for (int i = 0; i < n; i++) {
                if (i > 0) {
                    length += (points[i] - points[i - 1]).magnitude;
                }
                uvs[2 * i] = new Vector2(length / width, 0);
                uvs[2 * i + 1] = new Vector2(length / width, 1);
                colors[2 * i] = color;
                colors[2 * i + 1] = color;
            }
            // Two triangles join the vertex pair of each point to the next one's.
            for (int i = 0; i < segments; i++) {
                int a = 2 * i;
                int b = 2 * ((i + 1) % n);
                int pos = 6 * i;
                indices[pos] = a;
                indices[pos + 1] = a + 1;
                indices[pos + 2] = b + 1;
                indices[pos + 3] = a;
                indices[pos + 4] = b + 1;
                indices[pos + 5] = b;
            }
            setMesh("TiledGfx", vertices, indices, uvs, colors, material);
        }

        /// <summary>
        /// The box filled with the material's texture, one texel per unit, repeated; offset moves
        /// the texture's origin from the box's bottom-left corner (v runs up the screen, y down).
        /// </summary>
        public TiledGraphic(AABBox dims, Material material, Vector2 offset) {
            Texture texture = material.mainTexture;
            Vector2[] vertices = new Vector2[] {
                new Vector2(dims.l_, dims.t_),
                new Vector2(dims.r_, dims.t_),
                new Vector2(dims.r_, dims.b_),
                new Vector2(dims.l_, dims.b_)
            };
            Vector2[] uvs = new Vector2[4];
            Color32[] colors = new Color32[4];
            for (int i = 0; i < 4; i++) {
                uvs[i] = new Vector2((vertices[i].x - dims.l_ + offset.x) / texture.width,
                                     (dims.b_ - vertices[i].y + offset.y) / texture.height);
                colors[i] = Color.white;
            }
            int[] indices = new int[] { 0, 1, 2, 0, 2, 3 };
            setMesh("TiledBoxGfx", vertices, indices, uvs, colors, material);
        }

        public TiledGraphic(TiledGraphic o) : base(o) {}

        private void setMesh(string name, Vector2[] vertices, int[] indices, Vector2[] uvs, Color32[] colors,
                             Material material) {
            GameObject gameObj = new GameObject(name, typeof(MeshRenderer), typeof(MeshFilter));
            Mesh mesh = gameObj.GetComponent<MeshFilter>().mesh;
            mesh.Clear();
            mesh.vertices = PolygonUtil.To3D(vertices);
            mesh.triangles = indices;
            mesh.uv = uvs;
            mesh.colors32 = colors;
            mesh.RecalculateBounds();
            gameObj.GetComponent<Renderer>().sharedMaterial = material;
            setGameObject(gameObj);
        }

        private static Material CreateFakeAAMaterial(int size) {
            Color32[] pixels = new Color32[size];
            for (int i = 0; i < size; i++) {
                pixels[i] = new Color32(255, 255, 255, (byte)(i == 0 || i == size - 1 ? 0 : 255));
            }
            Texture2D texture = new Texture2D(1, size, TextureFormat.ARGB32, false);
            texture.SetPixels32(pixels);
            texture.filterMode = FilterMode.Bilinear;
            texture.Apply();

            Material material = new Material(Shader.Find("Sprites/Default"));
            material.mainTexture = texture;
            return material;
        }

        public override System.Object Clone() {
            return new TiledGraphic(this);
        }
    }
}
