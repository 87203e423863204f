/*
 * Makes a seahorse wander between random points inside the tank rectangle given by two corner
 * transforms, at a fixed z of -900. It wobbles in scale and rotation as it moves. A pointer press
 * picks a new target and raises its speed to 70, and the speed then decays back to a floor of 15.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SeahorseUpgrade : MonoBehaviour , IPointerDownHandler
{
    [SerializeField]
    Transform m_tankTopLeft;

    [SerializeField]
	Transform m_tankBottomRight;

	float m_counter;

	Vector3 m_targetPosition;
	float m_movementSpeed;

    public float Left   {  get { return m_tankTopLeft.transform.localPosition.x; } }
    public float Top    {  get { return m_tankTopLeft.transform.localPosition.y; } }
    public float Right  {  get { return m_tankBottomRight.transform.localPosition.x; } }
    public float Bottom {  get { return m_tankBottomRight.transform.localPosition.y; } }

    Vector3 GetRandomPosition()
    {
        float x = Random.Range( Left, Right );
        float y = Random.Range( Bottom, Top );
        float z = -900.0f;

        return new Vector3(x, y, z);
    }

	void Start() 
	{
        // Makes sure a collider exists so pointer raycasts have something to hit for
        // OnPointerDown.
        BoxCollider boxCollider = GetComponent<BoxCollider>();

        if( boxCollider == null )
		    boxCollider = gameObject.AddComponent<BoxCollider>();

        m_movementSpeed = 15.0f;
        transform.localPosition = GetRandomPosition();
        m_targetPosition = GetRandomPosition();
	}
	
	void Update () 
	{
		m_counter += 100.0f * Time.deltaTime;

		if( m_counter > 360.0f )
			m_counter -= 360.0f;

		transform.localScale = new Vector3(
			1.0f + Mathf.Sin( m_counter * Mathf.Deg2Rad ) * 0.05f,
			1.0f + Mathf.Sin( m_counter * Mathf.Deg2Rad ) * -0.07f,
			1.0f
		);

		transform.localEulerAngles = new Vector3(1.0f, 1.0f, Mathf.Sin( m_counter * Mathf.Deg2Rad ) * 6.0f ); 

		// Speed drops by 10 per second but never below 15, so after a tap it returns from 70 to 15
		// in 5.5 seconds.
		m_movementSpeed -= 10.0f * Time.deltaTime;

		if( m_movementSpeed < 15.0f )
			m_movementSpeed = 15.0f;

		Vector3 newPos = Vector3.MoveTowards( transform.localPosition, m_targetPosition, m_movementSpeed * Time.deltaTime );

		// Once within 5 units of the target, a new one is picked, so the seahorse never comes to
		// rest.
		if( Vector3.Distance( newPos, m_targetPosition) < 5.0f )
			m_targetPosition = GetRandomPosition(); 

		transform.localPosition = newPos;
	}

    public void OnPointerDown( PointerEventData eventData )
    {
		m_movementSpeed = 70.0f;		
        m_targetPosition = GetRandomPosition();
    }
}
