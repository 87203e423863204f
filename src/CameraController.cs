using UnityEngine;

/*
 	MAIN BODY OF GAME WINDOW MANAGEMENT

    - move the game view around with finger drag and glide
    - zoom the game view with a finger pinch, kept within the world bounds
    
*/

/// <summary>
/// Camera controller.
/// </summary>
public class CameraController : MonoBehaviour
{
    #region Singleton
    /// <summary>
    /// The instance.
    /// </summary>
    private static CameraController s_Instance = null;
    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static CameraController instance
    {
        get
        {
            if( s_Instance == null )
            {
                s_Instance = FindObjectOfType( typeof(CameraController) ) as CameraController;
            }

            return s_Instance;
        }
    }

    public static bool Exists()
    {
        if( ReferenceEquals( s_Instance, null ) )
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy()
    {
        s_Instance = null;
    }
    #endregion

    #region Members

    /// <summary>
    /// The main camera.
    /// </summary>
    private Camera mainCamera;


    /// <summary>
    /// The pixel scale.
    /// </summary>
    public float PIXELSCALE;
    /// <summary>
    /// The default ortho.
    /// </summary>
    float defaultOrtho;
    /// <summary>
    /// The minimum ortho.
    /// </summary>
    float minOrtho;
    /// <summary>
    /// The max ortho.
    /// </summary>
    float maxOrtho;

    /// <summary>
    /// The last touch1.
    /// </summary>
    Vector2 lastTouch1;
    /// <summary>
    /// The last touch2.
    /// </summary>
    Vector2 lastTouch2;

    /// <summary>
    /// The camera glide.
    /// </summary>
    private bool cameraGlide = false;
    /// <summary>
    /// The camera glide vector.
    /// </summary>
    private Vector2 cameraGlideVector;

    /// <summary>
    /// The leftcap.
    /// </summary>
    public float leftcap = 2034;
    /// <summary>
    /// The rightcap.
    /// </summary>
    public float rightcap = 8250;
    /// <summary>
    /// The topcap.
    /// </summary>
    public float topcap = 905;
    /// <summary>
    /// The bottomcap.
    /// </summary>
    public float bottomcap = -1044;
    #endregion

    /// <summary>
    /// Gets the main camera.
    /// </summary>
    /// <value>The main camera.</value>
    public Camera MainCamera
    { get { return mainCamera; } }

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        s_Instance = this;
        SetupCameras();
    }

    /// <summary>
    /// Setups the cameras.
    /// </summary>
    void SetupCameras()
    {
        GameObject mcObj = GameObject.Find( "Main Camera" );
        if( mcObj != null )
        {
            mainCamera = mcObj.GetComponent<Camera>();
            mainCamera.transparencySortMode = TransparencySortMode.Orthographic;
        }

        if( mainCamera != null )
        {
            CameraAdjust();
        }
    }

    /// <summary>
    /// Cameras the adjust.
    /// </summary>
    void CameraAdjust()
    {
        PIXELSCALE = mainCamera.pixelHeight / 640f;

        if( mainCamera.pixelWidth < mainCamera.pixelHeight )
        {
            PIXELSCALE = mainCamera.pixelHeight / 640f;
        }

        SetupZoom( 360, 0.01f, 1.5f );
    }

    /// <summary>
    /// Gets the zoom.
    /// </summary>
    /// <returns>The zoom.</returns>
    public float GetZoom()
    {
        return defaultOrtho / mainCamera.orthographicSize;
    }

    /// <summary>
    /// Setups the zoom.
    /// </summary>
    /// <param name="min_scale">Minimum scale.</param>
    /// <param name="max_scale">Max scale.</param>
    public void SetupZoom( float min_scale, float max_scale )
    {
        float newMinOrtho = defaultOrtho / max_scale;
        float newMaxOrtho = defaultOrtho / min_scale;

        Bounds b = GetWorldBounds();
        // Compare the screen aspect with the world's aspect to find which axis fills first when
        // zooming out. The cap keeps the view from ever being wider or taller than the world.
        bool widthBased = mainCamera.aspect >= ( b.size.x / b.size.y );
        float maxBasedOnSize = 0f;

        if( widthBased )
        {
            maxBasedOnSize = b.size.x * 0.5f / mainCamera.aspect;
        }
        else
        {
            maxBasedOnSize = b.size.y * 0.5f;
        }

        minOrtho = newMinOrtho;
        // Worked example: with the default caps the world is 6216 by 1949, and at aspect 16/9 the
        // width limit gives an ortho of about 1748. Since the height ratio (about 3.19) is larger
        // than 16/9, the height limit of about 974 applies instead, which is below 360/0.01.
        maxOrtho = Mathf.Min( maxBasedOnSize, newMaxOrtho );

        // Re-clamp the position right away, since a smaller maxOrtho can leave the current view
        // past the world edges.
        CapWorldBounds();
    }

    /// <summary>
    /// Setups the zoom.
    /// </summary>
    /// <param name="default_ortho">Default ortho.</param>
    /// <param name="min_scale">Minimum scale.</param>
    /// <param name="max_scale">Max scale.</param>
    public void SetupZoom( int default_ortho, float min_scale, float max_scale )
    {
        defaultOrtho = default_ortho;
        mainCamera.orthographicSize = default_ortho;
        SetupZoom( min_scale, max_scale );
    }

    /// <summary>
    /// Scales the by touch.
    /// </summary>
    /// <param name="touch">Touch.</param>
    /// <param name="touch2">Touch2.</param>
    public void ScaleByTouch( Touch touch, Touch touch2 )
    {
        // On the first frame of a pinch the stored touches are stale, so reset them. That makes
        // the ratio 1 and causes no jump.
        if( touch.phase == TouchPhase.Began || touch2.phase == TouchPhase.Began )
        {
            lastTouch1 = touch.position;
            lastTouch2 = touch2.position;
        }

        // If the change in distance is positive, zoom in, otherwise zoom out
        Vector2 currentDelta = touch.position - touch2.position;
        Vector2 lastDelta = lastTouch1 - lastTouch2;
        // This is a ratio of old spread to new spread: spreading the fingers apart makes it less
        // than 1 and shrinks the ortho, which zooms in. If both touches land on the same pixel,
        // this divides by zero and gives infinity or NaN before the clamp.
        float deltaValue = lastDelta.magnitude / currentDelta.magnitude;

        // The new ortho scales multiplicatively, so the zoom speed feels the same at any zoom
        // level.
        float newOrtho = Mathf.Clamp( mainCamera.orthographicSize * deltaValue, minOrtho, maxOrtho );

        mainCamera.orthographicSize = newOrtho;

        CapWorldBounds();

        lastTouch1 = touch.position;
        lastTouch2 = touch2.position;
    }

    /// <summary>
    /// Cameras the scale.
    /// </summary>
    /// <param name="scaleBy">Scale by.</param>
    public void CameraScale( int scaleBy )
    {
        float newOrtho = Mathf.Clamp( mainCamera.orthographicSize + scaleBy, minOrtho, maxOrtho );
        mainCamera.orthographicSize = newOrtho;
        CapWorldBounds();
    }

    /// <summary>
    /// Stops the glide.
    /// </summary>
    public void StopGlide()
    {
        if( cameraGlide )
        {
            cameraGlide = false;
        }
    }

    /// <summary>
    /// Worlds the slide.
    /// </summary>
    /// <param name="delta">Deltatouch.</param>
    public void WorldSlide( Vector2 delta )
    {
        cameraGlide = true;

        // translate based on screen size...
        float scale = mainCamera.orthographicSize / ( mainCamera.pixelHeight * 0.5f );

        // The sign is negated so the world follows the finger, meaning the camera moves opposite
        // to the drag.
        cameraGlideVector = -( delta * scale );
    }

    /// <summary>
    /// Worlds the move.
    /// </summary>
    /// <param name="delta">Deltatouch.</param>
    public void WorldMove( Vector2 delta )
    {
        // translate based on screen size...
        float scale = mainCamera.orthographicSize / ( mainCamera.pixelHeight * 0.5f );

        Vector3 d = (Vector3) ( -( delta * scale ) );
        mainCamera.transform.Translate( d );

        CapWorldBounds();
    }

    /// <summary>
    /// Worlds the translate.
    /// </summary>
    /// <param name="x">The x coordinate.</param>
    /// <param name="y">The y coordinate.</param>
    /// <param name="z">The z coordinate.</param>
    public void WorldTranslate( int x, int y, int z )
    {
        // translate in game logic size screen size...
        mainCamera.transform.Translate( x, y, z );

        CapWorldBounds();
    }

    /// <summary>
    /// Sets the position.
    /// </summary>
    /// <param name="pos">Position.</param>
    public void SetPosition( Vector3 pos )
    {
        // Keep the camera's own z so an incoming position can't push it past its clipping planes.
        pos.z = mainCamera.transform.position.z;
        mainCamera.transform.position = pos;
        CapWorldBounds();
    }

    /// <summary>
    /// Caps the world bounds.
    /// </summary>
    /// <returns>The x value.</returns>
    private float CapWorldBounds()
    {
        Vector3 p = mainCamera.transform.position;

        float camHeight = mainCamera.orthographicSize * 2;
        float camWidth = camHeight * mainCamera.aspect;

        float houseX = camWidth / 2.0f;
        float houseY = mainCamera.orthographicSize;

        float newX = p.x;
        float newY = p.y;

        // If the view is larger than the world on an axis, both checks fire and the right or top
        // cap wins, because it is applied last.
        if( (p.x - houseX) < leftcap )
        {
            newX = (leftcap + houseX); // set it to new max value on the left side
        }

        if( (p.x + houseX) > rightcap )
        {
            newX = (rightcap - houseX); // set it to new max value on the right	
        }

        if( (p.y - houseY) < bottomcap )
        {
            newY = (bottomcap + houseY); // set it to new max value on the bottom
        }

        if( (p.y + houseY) > topcap )
        {
            newY = (topcap - houseY); // set it to new max value on the top	
        }

        mainCamera.transform.position = new Vector3( newX, newY, p.z );

        return newX;
    }

    /// <summary>
    /// Gets the world bounds.
    /// </summary>
    /// <returns>The world bounds.</returns>
    public Bounds GetWorldBounds()
    {
        // The z comes from this object's transform and not the camera's. The size uses Abs so the
        // caps may be given in either order.
        Bounds n = new Bounds(
            new Vector3( ( leftcap + rightcap ) * 0.5f, ( topcap + bottomcap ) * 0.5f, this.transform.position.z ),
            new Vector3( Mathf.Abs( rightcap - leftcap ), Mathf.Abs( bottomcap - topcap ), 0f )
        );

        return n;
    }

    /// <summary>
    /// Gets the camera bounds.
    /// </summary>
    /// <returns>The camera bounds.</returns>
    public Bounds GetCameraBounds()
    {
        float camHeight = mainCamera.orthographicSize * 2;
        // This uses the screen ratio rather than the camera aspect.
        float camWidth = camHeight * ( ( float )Screen.width / ( float )Screen.height );

        float houseX = camWidth / 2.0f;
        float houseY = mainCamera.orthographicSize;

        Bounds n = new Bounds(
            this.transform.position,
            new Vector3( houseX * 2.0f, houseY * 2.0f, 0f )
        );

        return n;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if( cameraGlide )
        {
            // Decays by 20% per frame, so the glide depends on frame rate. A drag of 100 units
            // falls below 1 after about 21 frames.
            cameraGlideVector = cameraGlideVector * 0.8f;
            mainCamera.transform.Translate( (Vector3) cameraGlideVector );

            CapWorldBounds();

            // Stop once both axes are under one world unit per frame, so the decay doesn't go on
            // forever.
            if( cameraGlideVector.x < 1f &&
                cameraGlideVector.x > -1f &&
                cameraGlideVector.y < 1f &&
                cameraGlideVector.y > -1f )
            {
                cameraGlide = false;
            }
        }
    }
}
