/*
 * Launches this object's 2D body on each mouse click and clears its sprite once it starts falling.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class ThrowObject : MonoBehaviour
{
    private Rigidbody2D _rigidbody2D;

    public float gravityScale = 1f;
    public float forceMagnitude = 5f;
    
    void Start()
    {
        _rigidbody2D = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            Debug.Log("add a force pulse");
            
            _rigidbody2D.simulated = true;
            _rigidbody2D.gravityScale = gravityScale;

            // With the default forceMagnitude of 5 the velocity is (-5, 15), up and to the left; a
            // later click replaces it.
            _rigidbody2D.velocity = new Vector2(-1, 3) * forceMagnitude;
        }
    }

    void LateUpdate()
    {
	    // A negative vertical velocity means the body is past the top of its arc; the sprite is
	    // cleared and never restored here.
	    if (_rigidbody2D.velocity.y < 0)
	    {
		    GetComponent<SpriteRenderer>().sprite = null;
	    }
    }
}
