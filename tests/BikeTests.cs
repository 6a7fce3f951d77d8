/*
 * Builds one bike in a fresh scene per test and drives it by sending engine messages by hand. Step
 * sends FixedUpdate, Ground enters or leaves the sensor's trigger, Poll sends playSound, and Keys
 * presses or releases keys, then sends Update. Engine.scene, Input, PlayerPrefs and Time are
 * static and shared, so the constructor resets them and the assembly attribute runs the tests one
 * at a time. The assertions read the stub's Rigidbody2D and AudioSource directly, so they show
 * per-step torques, speeds, drag and each clip started.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The bundle check in Start removes every bike in this build, so these tests send the engine's
// messages to the bike themselves.
public class BikeTests
{
    /// <summary>
    /// AudioClip has no equality of its own, so the played lists match only these very clips.
    /// </summary>
    readonly AudioClip riding = new AudioClip { name = "riding" }, freeSpin = new AudioClip { name = "freeSpin" }, falling = new AudioClip { name = "falling" };
    readonly BikeController bike;
    readonly Rigidbody2D body, tire;
    readonly AudioSource audio;
    /// <summary>
    /// Field initializers run before the constructor clears the scene, so this object leaves the
    /// scene at once and serves only as the trigger argument.
    /// </summary>
    readonly Collider2D ground = new GameObject("ground").AddComponent<Collider2D>();

    public BikeTests()
    {
        Engine.scene.Clear();
        // Clears keys and destroyed objects that an earlier test may have left.
        Engine.EndFrame();
        PlayerPrefs.DeleteAll();
        bike = NewBike("bike1", 1);
        body = bike.bikeBody;
        tire = bike.backTire.GetComponent<Rigidbody2D>();
        audio = bike.GetComponent<AudioSource>();
    }

    BikeController NewBike(string name, int number)
    {
        var bikeObject = new GameObject(name);
        var newBike = bikeObject.AddComponent<BikeController>();
        newBike.myBikeNumber = number;
        newBike.bikeBody = bikeObject.AddComponent<Rigidbody2D>();
        newBike.pider = bikeObject.AddComponent<HingeJoint2D>();
        newBike.backTire = new GameObject(name + " back tire").AddComponent<HingeJoint2D>();
        newBike.backTire.gameObject.AddComponent<Rigidbody2D>();
        newBike.groundChecker = new GameObject(name + " sensor").AddComponent<CheckForGround>();
        bikeObject.AddComponent<AudioSource>();
        newBike.ridingSound = riding;
        newBike.freeSpinSound = freeSpin;
        newBike.fallingSound = falling;
        return newBike;
    }

    /// <summary>
    /// Messages go straight to the bike, never through Engine.Frame, so Start and its bundle check
    /// never run.
    /// </summary>
    void Step(int steps = 1)
    {
        for (int i = 0; i < steps; i++)
            bike.gameObject.SendMessage("FixedUpdate");
    }

    void Ground(bool touch) => bike.groundChecker.gameObject.SendMessage(touch ? "OnTriggerEnter2D" : "OnTriggerExit2D", ground);

    void Poll() => bike.gameObject.SendMessage("playSound");

    /// <summary>
    /// A press lasts one frame, so the frame is ended after Update; the bike keeps the control
    /// until the release reaches Update.
    /// </summary>
    void Keys(bool held, params KeyCode[] keys)
    {
        foreach (var key in keys)
            Input.SetKey(key, held);
        bike.gameObject.SendMessage("Update");
        Engine.EndFrame();
    }

    [Fact]
    public void AccelerateAddsTireTorqueAndPiderSpeedUpToTheirCaps()
    {
        Ground(true);
        bike.doAccelerate();
        Step();
        // Each step adds -50 to the tire and 16 to the motor speed. After 41 steps the tire stops
        // at -1500, reached on step 30, and the motor stops at 400, reached on step 25.
        Assert.Equal(-50, tire.angularVelocity);
        Assert.True(bike.pider.useMotor);
        Assert.Equal(16, bike.pider.motor.motorSpeed, 3);
        Step(40);
        Assert.Equal(-1500, tire.angularVelocity);
        Assert.Equal(400, bike.pider.motor.motorSpeed);
    }

    [Fact]
    public void CoastingInTheAirSlowsThePiderToZeroWithMotorsOff()
    {
        Ground(true);
        bike.doAccelerate();
        Step();
        bike.backTire.useMotor = true;
        Ground(false);
        // In the air the motor speed drops 2 a step, from 16 to 14, and the tire gets no torque.
        // Both motors go off, even the back tire's motor switched on by hand.
        Step();
        Assert.Equal(14, bike.pider.motor.motorSpeed, 3);
        Assert.False(bike.pider.useMotor);
        Assert.False(bike.backTire.useMotor);
        // Ten more steps would take 14 to -6, so the speed must stop at 0.
        Step(10);
        Assert.Equal(0, bike.pider.motor.motorSpeed);
        Assert.Equal(-50, tire.angularVelocity);
    }

    [Fact]
    public void BrakeGrowsDragOnTheGroundAndRefusesAccelerationFromTheNextStep()
    {
        Ground(true);
        bike.doBrake();
        bike.doAccelerate();
        // With brake and accelerate both held, this step still adds -50 to the tire and the next
        // does not. Drag grows by 0.2 with each braked step on the ground.
        Step();
        Assert.Equal(0.2f, body.drag, 3);
        Assert.Equal(-50, tire.angularVelocity);
        Step();
        Assert.Equal(0.4f, body.drag, 3);
        Assert.Equal(-50, tire.angularVelocity);
        // Releasing the brake sets drag back to 0, and braking in the air leaves it there.
        bike.stopBrake();
        Step();
        Assert.Equal(0, body.drag);
        bike.doBrake();
        Ground(false);
        Step();
        Assert.Equal(0, body.drag);
    }

    [Fact]
    public void LeaningTurnsTheBodyAndBothLeansCancel()
    {
        // Leaning back adds 4000 a step and both leans cancel. With only forward left, -4000
        // brings the total back to 0.
        bike.doLeanBack();
        Step();
        Assert.Equal(4000, body.angularVelocity);
        bike.doLeanForward();
        Step();
        Assert.Equal(4000, body.angularVelocity);
        bike.stopLeanBack();
        Step();
        Assert.Equal(0, body.angularVelocity);
    }

    [Fact]
    public void KeysHoldTheControlsFromPressToRelease()
    {
        Ground(true);
        // RightArrow and Z act as accelerate and lean back, so two steps give -100 and 8000.
        Keys(true, KeyCode.RightArrow, KeyCode.Z);
        Step(2);
        Assert.Equal(-100, tire.angularVelocity);
        Assert.Equal(8000, body.angularVelocity);
        Keys(false, KeyCode.RightArrow, KeyCode.Z);
        // LeftArrow and C act as brake and lean forward: the tire holds at -100, drag reaches 0.2
        // and the body loses 4000.
        Keys(true, KeyCode.LeftArrow, KeyCode.C);
        Step();
        Assert.Equal(-100, tire.angularVelocity);
        Assert.Equal(0.2f, body.drag, 3);
        Assert.Equal(4000, body.angularVelocity);
        Keys(false, KeyCode.LeftArrow, KeyCode.C);
        Step();
        Assert.Equal(0, body.drag);
        Assert.Equal(4000, body.angularVelocity);
    }

    [Fact]
    public void CrashStopsInputForcesAndPlaysTheFallOnce()
    {
        Ground(true);
        bike.doAccelerate();
        bike.doLeanBack();
        // While crashed, the step adds no force even though controls are held, and the fall clip
        // plays once over two polls. Uncrashed, the held controls act again.
        bike.setCrashed(true);
        Step();
        Poll();
        Poll();
        Assert.Equal(0, tire.angularVelocity);
        Assert.Equal(0, body.angularVelocity);
        Assert.Equal(new[] { falling }, audio.played);
        bike.setCrashed(false);
        Step();
        Assert.Equal(-50, tire.angularVelocity);
        Assert.Equal(4000, body.angularVelocity);
    }

    [Fact]
    public void RidingSoundsFollowSpeedAndGroundAndStartOnce()
    {
        Ground(true);
        // Speed alone starts no sound before the bike accelerates. After that, riding starts once,
        // leaving the ground starts free spin, and speed (5,5), about 7.07, stops playback.
        tire.velocity = new Vector2(20, 0);
        Poll();
        Assert.Empty(audio.played);
        bike.doAccelerate();
        Step();
        Poll();
        Poll();
        Assert.Equal(new[] { riding }, audio.played);
        Ground(false);
        Poll();
        Poll();
        Assert.Equal(new[] { riding, freeSpin }, audio.played);
        tire.velocity = new Vector2(5, 5);
        Poll();
        Assert.False(audio.isPlaying);
        tire.velocity = new Vector2(20, 0);
        Ground(true);
        bike.stopSounds();
        Poll();
        Assert.Equal(new[] { riding, freeSpin }, audio.played);
        Assert.False(audio.isPlaying);
    }

    [Fact]
    public void RidingSoundComesBackAfterTheBikeHasStopped()
    {
        Ground(true);
        bike.doAccelerate();
        Step();
        // Speed 20, then 0, then 20 again starts riding a second time.
        tire.velocity = new Vector2(20, 0);
        Poll();
        tire.velocity = new Vector2(0, 0);
        Poll();
        tire.velocity = new Vector2(20, 0);
        Poll();
        Assert.Equal(new[] { riding, riding }, audio.played);
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void TheSavedBikeReplacesThisOneWithItsTuning()
    {
        // Without a saved choice the bike stays. With 3 saved, a copy of the bike3 prefab replaces
        // it, carrying this bike's torqgueForce and x position.
        bike.gameObject.SendMessage("showSelectedBike");
        Engine.EndFrame();
        Assert.Same(bike, Assert.Single(Object.FindObjectsOfType<BikeController>()));

        var prefab = NewBike("bike3", 3);
        Engine.scene.Remove(prefab.gameObject);
        bike.bike3 = prefab.gameObject;
        bike.torqgueForce = 1234;
        bike.transform.position = new Vector3(7, 3, 0);
        PlayerPrefs.SetInt("selectedBike", 3);
        bike.gameObject.SendMessage("showSelectedBike");
        Engine.EndFrame();
        var spawned = Assert.Single(Object.FindObjectsOfType<BikeController>());
        Assert.Equal(3, spawned.myBikeNumber);
        Assert.Equal(1234, spawned.torqgueForce);
        Assert.Equal(7, spawned.transform.position.x);
    }

    [Fact]
    public void TouchingAnArchPlatformMovesTheBikeToItsX()
    {
        // Only the object tagged archplatform moves the bike, to its x while the bike keeps its
        // own y. A collision works as the trigger does.
        bike.transform.position = new Vector3(1, 2, 0);
        var rock = new GameObject("rock");
        rock.transform.position = new Vector3(50, 0, 0);
        var arch = new GameObject("arch") { tag = "archplatform" };
        arch.transform.position = new Vector3(30, 9, 0);
        bike.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = rock });
        Assert.Equal(1, bike.transform.position.x);
        bike.gameObject.SendMessage("OnTriggerEnter2D", arch.AddComponent<Collider2D>());
        Assert.Equal(30, bike.transform.position.x);
        Assert.Equal(2, bike.transform.position.y);
        arch.transform.position = new Vector3(60, 9, 0);
        bike.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = arch });
        Assert.Equal(60, bike.transform.position.x);
    }

    [Fact]
    public void StartAimsTheCameraThenTheBundleCheckRemovesTheBike()
    {
        var menu = new GameObject("menu") { tag = "gamemnu" }.AddComponent<SceneConrtoller>();
        var cam = new GameObject("camera") { tag = "cameholder" }.AddComponent<tk2dTileMapDemoFollowCam>();
        // Start aims the follow cam at the bike, keeps the tagged menu's controller and sets 300
        // frames a second, before the bike is removed.
        bike.gameObject.SendMessage("Start");
        Engine.EndFrame();
        Assert.Same(bike.transform, cam.target);
        Assert.Same(menu, typeof(BikeController).GetField("sceneController", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bike));
        Assert.Equal(300, Application.targetFrameRate);
        Assert.Empty(Object.FindObjectsOfType<BikeController>());
    }

    [Fact]
    public void GroundCheckHoldsWhileAnyColliderTouches()
    {
        // Two enters and one exit leave one touch, so the sensor still reports ground.
        Ground(true);
        Ground(true);
        Ground(false);
        Assert.True(bike.groundChecker.isOnGroundCheck());
        Ground(false);
        Assert.False(bike.groundChecker.isOnGroundCheck());
    }
}
