using UnityEngine;

public class Player2 : MonoBehaviour {

    //used so only one can die and not both
    static bool somoneDied;
    // stops the animation from playung every frame so I had to get the animation to play when the player object deltects a collision instead
    bool HaveDoneThis = false;

    //if other player hits this light as an object, then it has to move away
    public GameObject OtherCaveLight;


    private Animator animator;
    private SpriteRenderer mySpriteRenderer;
    private Rigidbody2D rigidbody2d;

    //controls the speed of the player
    public float movingSpeed;

    //for creating ground detection
    public LayerMask ground;
    public float groundDist;
    public float lowJumpMultiplayer;
    public float fallMultiplayer;


    //makes sure that the player can jump again
    public Transform bottomPosLeft;
    public Transform bottomPosRight;
    public Transform groundPosLeft;
    public Transform groundPosRight;

    //like an X9999999
    public float chargingRate = 0.001f;

    //to check forthe right way the player facing
    private bool facingRight = true;

    //ensuring it has enough space
    private Collider2D[] groundColliders = new Collider2D[1];

    bool grounded {
        get {

            // A side counts as grounded when its lower probe touches the ground layer but its
            // upper probe does not, so being buried in ground does not count.
            return !CheckOverlapPoint(bottomPosLeft.position) && CheckOverlapPoint(groundPosLeft.position) || !CheckOverlapPoint(bottomPosRight.position) && CheckOverlapPoint(groundPosRight.position);
        }
    }

    bool CheckOverlapPoint(Vector2 position) {
        // The slot is cleared first because the non-allocating query leaves the array untouched
        // when nothing is found.
        groundColliders[0] = null;
        Physics2D.OverlapPointNonAlloc(position,
            groundColliders, ground);
        return groundColliders[0] != null;
    }

    //find the different components
    void Awake() {

        mySpriteRenderer = GetComponent<SpriteRenderer>();
        animator = gameObject.GetComponent<Animator>();
        rigidbody2d = GetComponent<Rigidbody2D>();
        // The player starts facing left; after that the movement keys turn it on the ground.
        transform.localScale = new Vector2(-1.4f, 1.4f);
    }

    // Update is called once per frame
    void Update() {


        if (Input.GetKeyDown(KeyCode.Insert) && grounded) {
            // The impulse is applied once per press of Insert, and only while grounded.
            rigidbody2d.AddForce(6f * Vector2.up, ForceMode2D.Impulse);

            animator.SetBool("PlayJump", true);



        }


        if (rigidbody2d.velocity.y < 0) {
            // While falling, extra gravity scaled by fallMultiplayer minus 1 is added.
            rigidbody2d.AddForce(Vector2.up * Physics2D.gravity.y * (fallMultiplayer - 1) * Time.deltaTime);
        } else if (rigidbody2d.velocity.y > 0 && !Input.GetKey(KeyCode.Insert)) {
            // Releasing Insert while rising adds gravity scaled by lowJumpMultiplayer minus 1.
            rigidbody2d.AddForce(Vector2.up * Physics2D.gravity.y * (lowJumpMultiplayer - 1) * Time.deltaTime);
        }

        //to stop sliding in air
        if (!grounded) {
            // Air force is half the ground force (4 against 8).
            movingSpeed = 4;
            animator.SetBool("PlayJump", false);
        } else {
            movingSpeed = 8;
        }

        if (Input.GetKey(KeyCode.LeftArrow)) {
            rigidbody2d.AddForce(movingSpeed * Vector2.left, ForceMode2D.Force);
            animator.SetBool("PlayRunning", true);
            if (grounded) {
                transform.localScale = new Vector2(-1.4f, 1.4f);
                Debug.Log(transform.localScale);

                if (transform.localScale.x < 0) {
                    // The flipX values are the opposite of Player1's, to suit this sprite's
                    // default facing.
                    mySpriteRenderer.flipX = false;

                }
            }
        }

        if (Input.GetKey(KeyCode.RightArrow)) {
            rigidbody2d.AddForce(movingSpeed * Vector2.right, ForceMode2D.Force);
            animator.SetBool("PlayRunning", true);

            if (grounded) {
                transform.localScale = new Vector2(1.4f, 1.4f);
                Debug.Log(transform.localScale);

                if (transform.localScale.x > 0) {
                    mySpriteRenderer.flipX = true;

                }
            }

        }


        // Charging needs exactly zero horizontal velocity.
        if (Input.GetKey(KeyCode.DownArrow) && rigidbody2d.velocity.x == 0) {

                // The rate grows every frame while charging and is never reset.
                chargingRate += 0.0008f;
                animator.SetBool("HoldingCharge", true);

                Vector3 maxSize = new Vector3(10, 10, 6.7f);

                // The test runs before the increase, so the scale can pass 10 by one step.
                if (OtherCaveLight.transform.localScale.x <= maxSize.x) {
                    OtherCaveLight.transform.localScale += new Vector3(chargingRate, chargingRate, 0);
                    Debug.Log(OtherCaveLight.transform.localScale);
                }
        } else {

            animator.SetBool("HoldingCharge", false);

            Vector3 minSize = new Vector3(2, 2, 6.7f);

            if (OtherCaveLight.transform.localScale.x >= minSize.x) {
                // Releasing shrinks the light by 0.02 per frame, stopping just under 2.
                OtherCaveLight.transform.localScale -= new Vector3(0.02f, 0.02f, 0);

            }
        }


        if (rigidbody2d.velocity.x == 0 && grounded) {
            animator.SetBool("PlayRunning", false);
        }
    }


    void OnCollisionEnter2D(Collision2D collision) {

        // This flag makes the poof trigger fire at most once for this player.
        if (HaveDoneThis == false) {
            GameObject temp = collision.gameObject;


            //so that the player will not disappear
            if (temp.GetComponent<DamageType>() != null) {

                // This static flag belongs to Player2 alone and is not shared with Player1.
                somoneDied = true;

                animator.SetTrigger("PlayPoof");

                Debug.Log("you got poofed");

                HaveDoneThis = true;

            }
        }
    }
}
