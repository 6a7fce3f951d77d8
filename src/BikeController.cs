/*
 * Drives a 2D bike built on hinge joints. Key presses only set intent flags in Update, and
 * FixedUpdate turns those flags into motor, torque and drag changes each physics step until
 * setCrashed(true) stops it. Accelerating spins the back wheel and ramps the pider joint's motor
 * speed up to a cap. Releasing lets that speed decay toward zero, braking raises body drag while
 * grounded, and leaning twists the body. At Start the bike may replace itself with the prefab
 * saved in PlayerPrefs, copying its tuning values over, and a repeating playSound call picks the
 * engine clip from wheel speed and ground contact.
 */
using UnityEngine;

public class BikeController : MonoBehaviour
{

    public HingeJoint2D backTire;
    public HingeJoint2D pider;
    public Rigidbody2D bikeBody;
    public int maxMotorSpeed = 1500;
    /// <summary>
    /// Compared with the back wheel's angular velocity; both are negative, so torque is only added
    /// while the wheel spins slower than this in the negative direction.
    /// </summary>
    public int maxBackTireTorque = -1500;

    public int maxPiderSpeed = 400;
    public int speedStepPlus = 300;
    /// <summary>
    /// Added to the back wheel every physics step while accelerating on the ground, pushing its
    /// angular velocity toward maxBackTireTorque.
    /// </summary>
    public float BackTireTorqueStep = -50;
    public int speedStepMinus = 100;
    public int piderSpeedStepPlus = 800;

    public int brakeStep = 10;
    public float torqgueForce = 4000;

    public CheckForGround groundChecker;

    public GameObject bike1;
    public GameObject bike2;
    public GameObject bike3;
    /// <summary>
    /// Compared with the saved bike selection; when they match this instance stays in the scene
    /// instead of spawning a prefab.
    /// </summary>
    public int myBikeNumber;

    bool accelerateOn;
    bool brakeOn;
    bool leanBackOn;
    bool leanForwardOn;
    /// <summary>
    /// While true, FixedUpdate applies no controls, and the next playSound tick plays the falling
    /// clip once.
    /// </summary>
    bool crashed;
    bool playerStarted;

    SceneConrtoller sceneController;
    tk2dTileMapDemoFollowCam tk2dFollow;

    public AudioClip freeSpinSound;
    public AudioClip ridingSound;
    public AudioClip fallingSound;

    bool freeSpinSoundIsPlaying;
    bool ridingSoundIsPlaying;
    bool crashedSoundPlaying;
    bool levelFinished;

    /// <summary>
    /// Intent flags written by keyInput or the public do/stop methods and read each physics step.
    /// </summary>
    bool leanBack;
    bool leanForward;
    bool brake;
    bool accelerate;

    void OnEnable()
    {
    }
    void Start()
    {
        // Destroys its own object when the app identifier differs from the stored constant or no
        // resource with that name loads; Destroy takes effect at the end of the frame, so the rest
        // of Start still runs.
        if (Constants.Anti_Crack_Bundle != Application.identifier || Resources.Load(Application.identifier) == null)
        {
            Destroy(this.gameObject);
        }
        Application.targetFrameRate = 300;

        // The scene controller and follow camera are optional and are looked up by tag.
        if (GameObject.FindWithTag("gamemnu") != null)
        {
            sceneController = GameObject.FindWithTag("gamemnu").GetComponent<SceneConrtoller>();
        }

        if (GameObject.FindGameObjectWithTag("cameholder") != null)
        {
            tk2dFollow = GameObject.FindGameObjectWithTag("cameholder").GetComponent<tk2dTileMapDemoFollowCam>();
            // If showSelectedBike later replaces this object, the spawned bike's own Start points
            // the camera at itself.
            tk2dFollow.target = this.gameObject.transform;
        }


        showSelectedBike();



        // Sound state is re-checked every 0.2 seconds, starting at once, rather than every frame.
        InvokeRepeating("playSound", 0, 0.2f);
    }

    void Update()
    {
        keyInput();



    }


    void FixedUpdate()
    {

        // After a crash the flags stay set, but no forces are applied any more.
        if (crashed == false)
        {
            accelerateFunction();
            brakeFunction();
            leanBackFunction();
            leanForwardFunction();
        }



    }

    void accelerateFunction()
    {

        // JointMotor2D is a struct, so a copy is edited and then assigned back to the joint for
        // the change to take effect.
        JointMotor2D motor = pider.motor;
        // brakeOn is written by brakeFunction, which runs after this, so braking blocks
        // acceleration from the following physics step.
        if (accelerate == true && brakeOn == false && groundChecker.isOnGroundCheck())
        {
            callStartTimer();

            // For example, at -1000 the check -1000 > -1500 holds and -50 torque is added; at
            // -1600 no more is added.
            if (backTire.GetComponent<Rigidbody2D>().angularVelocity > maxBackTireTorque)
            {
                backTire.GetComponent<Rigidbody2D>().AddTorque(BackTireTorqueStep);
            }

            pider.useMotor = true;




            // Inside FixedUpdate, Time.deltaTime is the fixed step; at 0.02 s with a step of 800
            // the speed rises 16 per step and reaches the 400 cap after 25 steps from zero.
            motor.motorSpeed = pider.motor.motorSpeed + Time.deltaTime * piderSpeedStepPlus;
            pider.motor = motor;

            if (pider.motor.motorSpeed > maxPiderSpeed)
            {
                motor.motorSpeed = maxPiderSpeed;
                pider.motor = motor;
            }



        }
        else
        {
            accelerateOn = false;



            // Speed falls by speedStepMinus per second and is clamped at zero; from 400 at 100 per
            // second that takes 4 seconds. The motor is switched off, but the stored speed is
            // where the next ramp starts.
            motor.motorSpeed = pider.motor.motorSpeed - Time.deltaTime * speedStepMinus;
            pider.motor = motor;

            if (pider.motor.motorSpeed < 0)
            {
                motor.motorSpeed = 0;
                pider.motor = motor;
            }


            backTire.useMotor = false;
            pider.useMotor = false;





        }


    }

    void brakeFunction()
    {
        if (brake == true && groundChecker.isOnGroundCheck())
        {
            backTire.useMotor = false;
            brakeOn = true;

            // Drag grows while the brake is held, e.g. 10 per second gives drag 10 after one
            // second, and drops straight to zero on release or when airborne.
            bikeBody.drag = bikeBody.drag + brakeStep * Time.deltaTime;
        }
        else
        {
            brakeOn = false;
            bikeBody.drag = 0;
        }

    }


    void leanBackFunction()
    {

        if (leanBack == true)
        {

            leanBackOn = true;


            // Positive torque turns the body counterclockwise; holding both lean inputs cancels
            // the two torques.
            bikeBody.AddTorque(torqgueForce);

        }
        else
        {
            leanBackOn = false;
        }

    }

    void leanForwardFunction()
    {

        if (leanForward == true)
        {

            leanForwardOn = true;

            bikeBody.AddTorque(-torqgueForce);


        }
        else
        {
            leanForwardOn = false;
        }

    }

    public void setCrashed(bool isCrashed)
    {
        crashed = isCrashed;
    }

    void OnTriggerEnter2D(Collider2D other)
    {

        // Moves the bike's x to the platform's x and keeps its y and z.
        if (other.gameObject.tag == "archplatform")
        {
            var tempPos = transform.position;
            tempPos.x = other.gameObject.transform.position.x;

            transform.position = tempPos;

            Debug.Log("arch triggered");
        }
    }
    void OnCollisionEnter2D(Collision2D other)
    {

        if (other.gameObject.tag == "archplatform")
        {
            var tempPos = transform.position;
            tempPos.x = other.gameObject.transform.position.x;

            transform.position = tempPos;

            Debug.Log("arch triggered");
        }
    }


    void callStartTimer()
    {
        // Set by the first grounded acceleration; playSound stays silent until then.
        if (playerStarted == false)
        {
            playerStarted = true;
        }

    }


    void showSelectedBike()
    {

        int selectedBike;
        GameObject tempBike = this.gameObject;


        if (PlayerPrefs.HasKey("selectedBike"))
        {
            // With no saved value the first bike is assumed.
            selectedBike = PlayerPrefs.GetInt("selectedBike");
        }
        else
        {
            selectedBike = 1;
        }

        if (myBikeNumber == selectedBike)
            return;


        switch (selectedBike)
        {
            case 1:
                tempBike = Instantiate(bike1, this.gameObject.transform.position, Quaternion.identity);
                break;
            case 2:
                tempBike = Instantiate(bike2, this.gameObject.transform.position, Quaternion.identity);
                break;
            case 3:
                tempBike = Instantiate(bike3, this.gameObject.transform.position, Quaternion.identity);
                break;

        }

        // Only the tuning values are copied, so the spawned bike uses this instance's settings
        // while keeping its own references and clips.
        var tempController = tempBike.GetComponent<BikeController>();
        tempController.maxMotorSpeed = maxMotorSpeed;
        tempController.maxBackTireTorque = maxBackTireTorque;
        tempController.maxPiderSpeed = maxPiderSpeed;
        tempController.speedStepPlus = speedStepPlus;
        tempController.BackTireTorqueStep = BackTireTorqueStep;
        tempController.speedStepMinus = speedStepMinus;
        tempController.piderSpeedStepPlus = piderSpeedStepPlus;

        tempController.brakeStep = brakeStep;
        tempController.torqgueForce = torqgueForce;




        // The spawned bike runs its own Start, where showSelectedBike returns early if its
        // myBikeNumber equals the selection.
        Destroy(this.gameObject);


    }

    void playSound()
    {
        // Once the falling clip has played or stopSounds was called, every later tick does
        // nothing.
        if (crashedSoundPlaying == true || levelFinished == true)
        {
            return;
        }

        if (crashed == true && crashedSoundPlaying == false)
        {


            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().volume = 10;
            GetComponent<AudioSource>().PlayOneShot(fallingSound);
            crashedSoundPlaying = true;
            return;

        }
        else if (playerStarted == false)
        {
            return;
        }



        // Below a back-wheel speed of 10 the source is silenced. Above it, the free-spin or riding
        // clip starts only when the state changes, so the two flags stop a playing clip from being
        // restarted every tick.
        if (backTire.GetComponent<Rigidbody2D>().velocity.magnitude <= 10)
        {
            //no sound when not moving
            GetComponent<AudioSource>().Stop();
            freeSpinSoundIsPlaying = ridingSoundIsPlaying = false;

            return;
        }
        else if (backTire.GetComponent<Rigidbody2D>().velocity.magnitude >= 10 && groundChecker.isOnGroundCheck() == false && freeSpinSoundIsPlaying == false)
        {

            print("sound freeSpin ");
            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().clip = freeSpinSound;
            GetComponent<AudioSource>().Play();
            freeSpinSoundIsPlaying = true;
            ridingSoundIsPlaying = false;

            return;
        }
        else if (backTire.GetComponent<Rigidbody2D>().velocity.magnitude >= 10 && groundChecker.isOnGroundCheck() == true
                    && ridingSoundIsPlaying == false)
        {

            print("sound riding ");
            GetComponent<AudioSource>().Stop();
            GetComponent<AudioSource>().clip = ridingSound;
            GetComponent<AudioSource>().Play();
            freeSpinSoundIsPlaying = false;
            ridingSoundIsPlaying = true;
        }

    }


    public void stopSounds()
    {
        // Keeps playSound from starting any clip again.
        levelFinished = true;
        GetComponent<AudioSource>().Stop();

    }


    /// <summary>
    /// Reacts only to press and release edges: Right arrow accelerates, Left arrow brakes, Z leans
    /// back and C leans forward.
    /// </summary>
    public void keyInput()
    {
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            doAccelerate();
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow))
        {
            stopAccelerate();
        }

        if (Input.GetKeyDown(KeyCode.LeftArrow))
        {
            doBrake();
        }
        else if (Input.GetKeyUp(KeyCode.LeftArrow))
        {
            stopBrake();
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            doLeanBack();
        }
        else if (Input.GetKeyUp(KeyCode.Z))
        {
            stopLeanBack();
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            doLeanForward();
        }
        else if (Input.GetKeyUp(KeyCode.C))
        {
            stopLeanForward();
        }
    }
    /// <summary>
    /// The public setters let other input sources drive the same flags as the keyboard.
    /// </summary>
    public void doLeanBack()
    {
        leanBack = true;
    }
    public void stopLeanBack()
    {
        leanBack = false;
    }
    public void doLeanForward()
    {
        leanForward = true;
    }
    public void stopLeanForward()
    {
        leanForward = false;
    }
    public void doAccelerate()
    {
        accelerate = true;
    }
    public void stopAccelerate()
    {
        accelerate = false;
    }
    public void doBrake()
    {
        brake = true;
    }
    public void stopBrake()
    {
        brake = false;
    }
}
