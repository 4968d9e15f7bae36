// Stand-in for the game engine's drawing and sound types (UnityEngine): they hold their data
// only; nothing is drawn or played. ParticleSystem keeps and moves its particles.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds the engine's drawing and sound data as plain fields and acts on none of it, except the
    /// particle system: once added, it hooks Simulate onto the engine loop's per-frame update,
    /// emits at its rate times the elapsed time, and moves each particle by its velocity.
    /// </summary>
    public class Shader : Object { }

    public class Texture : Object { }

    public class RenderTexture : Texture { }

    public class Sprite : Object { }

    public class GUISkin : ScriptableObject { }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// The shader is ignored in this stub, unlike Unity, where the material keeps it as its
        /// shader.
        /// </summary>
        public Material(Shader shader) { }

        public void SetFloat(string name, float value) => floats[name] = value;

        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        /// <summary>
        /// Both do nothing in this stub, unlike Unity, which computes the mesh's normals and bounds
        /// from its vertices and triangles.
        /// </summary>
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public abstract class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_SharedMaterial;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Material sharedMaterial
        {
            get => m_SharedMaterial;
            set => m_SharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh mesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }
    }

    public class LineRenderer : Renderer
    {
        [SerializeField] private Vector3[] m_Positions = new Vector3[2];

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, value);
        }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

        public Vector3 GetPosition(int index) => m_Positions[index];
    }

    public static class Graphics
    {
        /// <summary>
        /// These draw or copy nothing in this stub, unlike Unity, which renders the texture or
        /// copies it into the destination.
        /// </summary>
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private float m_Volume = 1;

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Mathf.Clamp01(value);
        }
    }

    /// <summary>
    /// Particles are emitted at the rate of the emission module while playing, or by Emit, within
    /// the shape's radius; emission and movement by their velocity run at the simulation speed.
    /// </summary>
    public class ParticleSystem : Component
    {
        [SerializeField] private int m_MaxParticles = 1000;
        [SerializeField] private float m_SimulationSpeed = 1;
        [SerializeField] private float m_Radius = 1;
        [SerializeField] private float m_RateOverTime = 10;
        [SerializeField] private float m_StartSpeed = 1;
        private readonly List<Particle> particles = new List<Particle>();
        private float emitDebt;

        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public EmissionModule emission => new EmissionModule(this);

        internal override void OnAdded() => EngineLoop.ComponentUpdate += Simulate;
        internal override void OnRemoved() => EngineLoop.ComponentUpdate -= Simulate;

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        public void Clear() => particles.Clear();

        public void Emit(int count)
        {
            for (int i = 0; i < count && particles.Count < m_MaxParticles; i++)
            {
                var direction = Random.insideUnitCircle.normalized;
                particles.Add(new Particle
                {
                    position = transform.position + (Vector3)(direction * Random.Range(0f, m_Radius)),
                    velocity = direction * m_StartSpeed
                });
            }
        }

        public int GetParticles(Particle[] buffer)
        {
            int count = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size)
        {
            particles.Clear();
            for (int i = 0; i < size; i++) particles.Add(buffer[i]);
        }

        private void Simulate(float deltaTime)
        {
            if (destroyed || !gameObject.activeInHierarchy) return;
            if (isPlaying)
            {
                emitDebt += m_RateOverTime * deltaTime * m_SimulationSpeed;
                int count = (int)emitDebt;
                emitDebt -= count;
                Emit(count);
            }
            // Particles here never expire and stay until Clear or SetParticles, unlike Unity,
            // where each one is removed when its lifetime ends.
            for (int i = 0; i < particles.Count; i++)
            {
                var p = particles[i];
                p.position += p.velocity * (deltaTime * m_SimulationSpeed);
                particles[i] = p;
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public Vector3 rotation3D { get; set; }
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public int maxParticles
            {
                get => system.m_MaxParticles;
                set => system.m_MaxParticles = value;
            }

            public float simulationSpeed
            {
                get => system.m_SimulationSpeed;
                set => system.m_SimulationSpeed = value;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public float radius
            {
                get => system.m_Radius;
                set => system.m_Radius = value;
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public MinMaxCurve rateOverTime
            {
                get => system.m_RateOverTime;
                set => system.m_RateOverTime = value.constant;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public static implicit operator MinMaxCurve(float value) => new MinMaxCurve { constant = value };
        }
    }
}
