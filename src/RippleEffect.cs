/*
 * Camera image effect that draws water ripples from three reusable droplets and turns screen taps
 * into tank taps. Emit goes through the single live instance: EmitImp restarts the next droplet in
 * turn at the tap's viewport position, raises the TankTapped event with the world point and plays
 * a sound. Awake bakes the waveform curve into a 512 by 1 gradient texture for the material.
 * Update ages each droplet and pushes all droplet and strength values to the shader every frame,
 * and OnRenderImage draws the camera image through that material.
 */
using UnityEngine;

public class RippleEffect : MonoBehaviour
{
    private class Droplet
    {
        public Droplet()
        {
            m_time = 1000f; // don't draw it
        }

		public void Reset(Vector3 pos)
        {
            m_position = new Vector2( pos.x, pos.y );
            m_time = 0.0f;
            
        }

        public void Update()
        {
            // Age grows at a third of real time, so a droplet's age reaches 1 after 3 seconds.
            m_time += Time.deltaTime / 3.0f;
        }

        public Vector4 MakeShaderParameter(float aspect)
        {
            // x is multiplied by the camera aspect, and the droplet's age is carried in z.
            return new Vector4( m_position.x * aspect, m_position.y, m_time, 0.0f );
        }

        Vector2 m_position;
        float m_time;
    }

    [SerializeField]
    [HideInInspector]
    private Shader shader;

    private Camera m_camera;
    private Droplet[] m_droplets;
    private Texture2D m_gradTexture;
    private Material m_material;
    private float m_timer;
    private int m_dropCount;
    /// <summary>
    /// Set in Awake and cleared in OnDestroy; Emit does nothing while it is null.
    /// </summary>
    private static RippleEffect m_instance;

    public AnimationCurve m_waveform = new AnimationCurve(
        new Keyframe(0.0f, 0.5f, 0, 0), new Keyframe(0.05f, 1, 0, 0),
        new Keyframe(0.15f, 0.1f, 0, 0), new Keyframe(0.25f, 0.8f, 0, 0),
        new Keyframe(0.35f, 0.3f, 0, 0), new Keyframe(0.45f, 0.6f, 0, 0),
        new Keyframe(0.55f, 0.4f, 0, 0), new Keyframe(0.65f, 0.55f, 0, 0),
        new Keyframe(0.75f, 0.46f, 0, 0), new Keyframe(0.85f, 0.52f, 0, 0),
        new Keyframe(0.99f, 0.5f, 0, 0));

    [Range(0.01f, 1.0f)]
    public float m_refractionStrength = 0.5f;

    public Color m_reflectionColor = Color.gray;

    [Range(0.01f, 1.0f)]
    public float m_reflectionStrength = 0.7f;

    [Range(1.0f, 3)]
    public float m_waveSpeed = 1.25f;

	public static void Emit(Vector3 pos)
    {
        if (m_instance != null)       
            m_instance.EmitImp(pos);       
    }

    void UpdateShaderParameters()
    {
        m_material.SetVector("_Drop1", m_droplets[0].MakeShaderParameter(m_camera.aspect));
        m_material.SetVector("_Drop2", m_droplets[1].MakeShaderParameter(m_camera.aspect));
        m_material.SetVector("_Drop3", m_droplets[2].MakeShaderParameter(m_camera.aspect));
        m_material.SetColor("_Reflection", m_reflectionColor);
        // The shader gets the reciprocal of the wave speed; the default 1.25 gives 0.8.
        m_material.SetVector("_Params1", new Vector4(m_camera.aspect, 1, 1.0f / m_waveSpeed, 0));
        m_material.SetVector("_Params2", new Vector4(1, 1.0f / m_camera.aspect, m_refractionStrength, m_reflectionStrength));
    }

    void Awake()
    {
        m_instance = this;
        m_camera = GetComponent<Camera>();
        m_droplets = new Droplet[3];
        m_droplets[0] = new Droplet();
        m_droplets[1] = new Droplet();
        m_droplets[2] = new Droplet();
        m_gradTexture = new Texture2D(512, 1, TextureFormat.Alpha8, false);
        m_gradTexture.wrapMode = TextureWrapMode.Clamp;
        m_gradTexture.filterMode = FilterMode.Bilinear;

        for (int i = 0; i < m_gradTexture.width; i++)
        {
            // Samples the curve at i / 512, from 0 up to 511/512; pixel 256 reads t = 0.5.
            float t = 1.0f / m_gradTexture.width * i;
            float a = m_waveform.Evaluate(t);
            m_gradTexture.SetPixel(i, 0, new Color(a, a, a, a));
        }
        
        m_gradTexture.Apply();

        m_material = new Material(shader);
        m_material.hideFlags = HideFlags.DontSave;
        m_material.SetTexture("_GradTex", m_gradTexture);

        UpdateShaderParameters();
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    void Update()
    {
        foreach (Droplet d in m_droplets)
        {
            d.Update();
        }

        UpdateShaderParameters();
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {      
        Graphics.Blit(source, destination, m_material);
    }

	private void EmitImp(Vector3 pos)
    {
       
		// m_dropCount cycles the index 0, 1, 2, 0, so a fourth tap restarts the oldest droplet.
		m_droplets[m_dropCount++ % m_droplets.Length].Reset(m_camera.ScreenToViewportPoint(pos));

		EventManager.Game.OnTankTapped(m_camera.ScreenToWorldPoint( pos ));
		SoundController.PlayEffect("tapGlass");
    }
}
