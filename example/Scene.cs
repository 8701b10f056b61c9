// The host's part, which Unity plays in the game: builds the scene in code, sets the scripts'
// public fields as the scene would, and takes typed commands, running frames of 1/60 s and
// printing what the screen shows after each.
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Scene
{
    /// <summary>
    /// One frame lasts 1/60 s, and every "wait" is turned into a whole number of frames of this
    /// length, so "wait 0.02" runs round(1.2) = 1 frame and "wait 0.1" runs 6.
    /// </summary>
    public const float FrameLength = 1 / 60f;
    /// <summary>
    /// Maps the second word of each command to its object; Do and the tests look names up here. A
    /// door's label points at the door itself, whose parent is the pivot that Yaw reads.
    /// </summary>
    public readonly Dictionary<string, GameObject> labels = new Dictionary<string, GameObject>();
    public readonly PlayerScript player;
    readonly Camera gameCamera;
    readonly GameObject monster;

    /// <summary>
    /// The loop starts with an empty line, so the status of the fresh scene is printed before any
    /// input is read; it stops when standard input ends and ReadLine gives null.
    /// </summary>
    public static void Main()
    {
        var scene = new Scene();
        for (string line = ""; line != null; line = Console.ReadLine())
            Console.Write(scene.Run(line));
    }

    /// <summary>
    /// The chance is stored as the monster zone's probability, so tests can pass 0 or 100 to make
    /// the zone's outcome fixed.
    /// </summary>
    public Scene(int chance = 50)
    {
        // Engine keeps its objects, pending Invokes and clock in static fields, so without this
        // reset a second Scene would still run every object, Invoke and clock of the one before.
        Engine.Reset();
        // The status line formats floats with the current culture; the invariant culture keeps the
        // decimal point, so tests can match texts such as "light=7.84".
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        var body = Add("Player", 0, 0);
        body.AddComponent<Collider>();
        // The player's source starts playing, which is why the status shows "player" under sounds
        // from the first frame.
        body.AddComponent<AudioSource>().Play();
        player = body.AddComponent<PlayerScript>();
        // The camera is a child at local (0,0,0), so it moves with the body and shares its
        // position, which "click" aims from.
        var eye = Add("GameCamera", 0, 0, body.transform);
        // The tag lets Camera.main find this camera while it is active.
        eye.tag = "MainCamera";
        player.cameraGame = gameCamera = eye.AddComponent<Camera>();
        // The game-over and winner cameras start inactive; Status names the view by which of these
        // has been activated.
        player.cameraGameOver = Add("GameOverCamera", 0, 0, active: false).AddComponent<Camera>().transform;
        player.cameraWinner = Add("WinnerCamera", 0, 0, active: false).AddComponent<Camera>();
        // The flashlight and its light hang under the player and stay hidden until the flashlight
        // object is activated, since activeInHierarchy checks every parent.
        player.handFlashLight = Add("HandFlashlight", 0, 0, body.transform, active: false).transform;
        var light = Add("Light", 0, 0, player.handFlashLight);
        light.AddComponent<Light>().intensity = 8;
        player.light1 = light.transform;
        // Show sits away from the play area and starts inactive; while it is active, its
        // children's names make up the status "slot".
        player.show = Add("Show", 0, -50, active: false).transform;
        player.audioLook = new AudioClip { name = "Look" };
        player.audioOpen = new AudioClip { name = "Open" };

        // Doors and items lie along x, 3 units apart at z = 5. "goto" then puts the player 1 unit
        // in front of one, and the straight-ahead ray meets only that one's collider.
        Door("door", "Door", "Door", 0, 0);
        Door("keydoor", "CellarKey", "Door", 3, 270);
        Door("exit", "ExitDoor", "DoorExit", 6, 0);
        Item("key", "CellarKey", "Key", 9);
        Item("paper1", "Paper1", "Paper", 12);
        Item("paper2", "Paper2", "Paper", 15);
        Item("flashlight", "Flashlight", "Flashlight", 18);
        Item("battery1", "Battery1", "Battery", 21);
        Item("battery2", "Battery2", "Battery", 24);

        // The gate's trigger zone and the Gate it swings are separate objects; Yaw reads the
        // Target's angle for this label.
        labels["gate"] = Add("GateZone", 27, 5);
        labels["gate"].AddComponent<DoorSwing>().Target = Add("Gate", 27, 6);

        labels["zone"] = Add("MonsterZone", 30, 5);
        labels["zone"].AddComponent<Renderer>();
        var zone = labels["zone"].AddComponent<StartEnemig>();
        zone.probability = chance;
        zone.aparece = Add("Spawn1", 33, 5).transform;
        zone.aparece.gameObject.AddComponent<Renderer>();
        zone.aparece1 = Add("Spawn2", 36, 5).transform;
        zone.aparece1.gameObject.AddComponent<Renderer>();
        // The monster waits inactive at (0,0,-20) until the zone's script moves and activates it.
        // Status prints its x and z or "hidden".
        labels["monster"] = monster = Add("Slenderman Model", 0, -20, active: false);
        monster.AddComponent<Collider>();
        monster.AddComponent<AudioSource>();
        zone.enemigo = monster.transform;

        // Runs one frame so every active behaviour's Start, and its first Update, has run before
        // the first command. Time.time becomes 1/60.
        Engine.Frame(FrameLength);
    }

    /// <summary>
    /// Objects are placed on the ground plane with y = 0. The position is local, so children given
    /// (0,0) sit exactly at their parent.
    /// </summary>
    GameObject Add(string name, float x, float z, Transform parent = null, bool active = true)
    {
        var o = new GameObject(name);
        o.transform.SetParent(parent);
        o.transform.localPosition = new Vector3(x, 0, z);
        o.SetActive(active);
        return o;
    }

    /// <summary>
    /// The door sits at its pivot's origin, and the pivot carries the starting yaw; for example,
    /// "keydoor" starts at 270 while the others start at 0.
    /// </summary>
    void Door(string label, string name, string tag, float x, float yaw)
    {
        var pivot = Add(name + "Pivot", x, 5);
        pivot.transform.localEulerAngles = new Vector3(0, yaw, 0);
        Item(label, name, tag, 0, pivot.transform);
    }

    void Item(string label, string name, string tag, float x, Transform parent = null)
    {
        // Loose items stand at z = 5; an item under a pivot gets local z = 0 so it coincides with
        // the pivot.
        labels[label] = Add(name, x, parent == null ? 5 : 0, parent);
        labels[label].tag = tag;
        labels[label].AddComponent<Collider>();
    }

    /// <summary>Carries out one command and returns what it printed, the HUD and the status line.</summary>
    public string Run(string command)
    {
        // Everything the scripts print during the command, such as GUI boxes and played clips, is
        // captured here. The finally block puts the real console back even if a script throws.
        var screen = new StringWriter();
        var console = Console.Out;
        Console.SetOut(screen);
        try
        {
            Do(command.Split(' ', StringSplitOptions.RemoveEmptyEntries));
            // OnGUI is sent once after each command, so the HUD text shows the state the command
            // left.
            player.gameObject.SendMessage("OnGUI");
        }
        finally
        {
            Console.SetOut(console);
        }
        return screen + Status() + Environment.NewLine;
    }

    void Do(string[] words)
    {
        if (words.Length == 0)
            return;
        double seconds = 0;
        // Only a known verb with exactly one argument is accepted, and "wait" also needs a number;
        // anything else is reported and changes nothing.
        if (words.Length != 2 || !new[] { "goto", "click", "enter", "leave", "touch", "wait" }.Contains(words[0]) ||
            words[0] == "wait" && !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
        {
            Console.WriteLine("unknown command: " + string.Join(" ", words));
            return;
        }
        if (words[0] == "wait")
        {
            // The frame count is rounded, so 3.9 s is 234 frames; waits shorter than half a frame
            // run none.
            for (int i = (int)Math.Round(seconds / FrameLength); i > 0; i--)
                Engine.Frame(FrameLength);
            return;
        }
        if (!labels.TryGetValue(words[1], out GameObject target))
        {
            Console.WriteLine("unknown label: " + words[1]);
            return;
        }
        Vector3 to = target.transform.position;
        switch (words[0])
        {
            case "goto":
                // Puts the player 1 unit in front of the target on the -z side and faces the
                // camera along +z, straight at it. The ray then reaches the collider's surface 0.5
                // units away.
                player.transform.position = to - new Vector3(0, 0, 1);
                gameCamera.transform.localEulerAngles = Vector3.zero;
                break;
            case "click":
                Vector3 gap = to - gameCamera.transform.position;
                // The yaw is atan2(dx, dz) in degrees, the inverse of ScreenPointToRay's (sin,
                // cos), so the ray passes through the target's centre. For example, a gap of
                // (3,0,1) gives about 71.6°. The player is not moved.
                gameCamera.transform.localEulerAngles = new Vector3(0, (float)(Math.Atan2(gap.x, gap.z) * 180 / Math.PI), 0);
                // The click flag holds for just this frame, so only Updates in this frame see the
                // mouse button pressed.
                Engine.Frame(FrameLength, true);
                break;
            case "enter":
                // The message goes to the target's behaviours, with the player's collider as
                // argument.
                target.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
                break;
            case "leave":
                target.SendMessage("OnTriggerExit", player.GetComponent<Collider>());
                break;
            case "touch":
                // Unlike the trigger commands, the collision goes to the player's behaviours,
                // naming the target as what was touched.
                player.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = target });
                break;
        }
    }

    /// <summary>The yaw of a door's pivot or of the gate.</summary>
    public float Yaw(string label) =>
        (labels[label].GetComponent<DoorSwing>()?.Target.transform ?? labels[label].transform.parent).localEulerAngles.y;

    string Status()
    {
        // Game over is checked before winner and winner before the game camera, so the first
        // active one names the view.
        string camera = player.cameraGameOver.gameObject.activeSelf ? "game over"
            : player.cameraWinner.gameObject.activeSelf ? "winner" : gameCamera.gameObject.activeSelf ? "game" : "none";
        string slot = player.show.gameObject.activeSelf
            ? string.Join(",", player.show.Cast<Transform>().Select(t => t.gameObject.name)) : "";
        // The leading space on " monster" is trimmed away when the player's sound is off, giving
        // "[monster]".
        string sounds = (player.GetComponent<AudioSource>().isPlaying ? "player" : "") +
                        (monster.GetComponent<AudioSource>().isPlaying ? " monster" : "");
        Vector3 at = monster.transform.position;
        return $"t={Time.time:0.00} camera={camera} battery={player.battery} light={player.light1.GetComponent<Light>().intensity:0.##} " +
            $"slot=[{slot}] keys=[{string.Join(",", player.keys.Cast<object>())}] door={Yaw("door"):0.#} keydoor={Yaw("keydoor"):0.#} " +
            $"exit={Yaw("exit"):0.#} gate={Yaw("gate"):0.#} monster={(monster.activeSelf ? $"({at.x},{at.z})" : "hidden")} sounds=[{sounds.Trim()}]";
    }
}
