/*
 * Each test gets a fresh Scene, because xUnit creates a new class instance per test. The test
 * types commands as a player would, then checks the HUD and status text or the objects behind the
 * labels. Parallel runs are disabled because the engine's objects, Invokes and clock are static,
 * and every Scene constructor resets them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of ../shared/JOBS.md, then the rules that they rest on, driven through the example's own
// scene and commands.
public class JobTests
{
    Scene scene = new Scene();

    /// <summary>
    /// Only the output of the last command survives the Aggregate, so assertions check that
    /// command's screen alone.
    /// </summary>
    string Run(params string[] commands) => commands.Aggregate("", (screen, command) => scene.Run(command));

    GameObject Label(string label) => scene.labels[label];

    [Fact]
    public void ClickOpensAPlainDoorOnceAndOnlyWithinReach()
    {
        // The ray meets the door's collider 4.5 units away from the origin and 1.1 units away from
        // z = 3.4, and neither opens it; after "goto" the hit is 0.5 units away.
        Run("click door", "wait 1");
        scene.player.transform.position = new Vector3(0, 0, 3.4f);
        Run("click door", "wait 1");
        Assert.Equal(0, scene.Yaw("door"));

        Run("goto door", "click door", "wait 1");
        float open = scene.Yaw("door");
        Assert.InRange(open, 170, 185);
        Assert.Equal("DoorOpen", Label("door").tag);
        Run("click door", "wait 1");
        Assert.Equal(open, scene.Yaw("door"));
    }

    [Fact]
    public void KeyedDoorOpensOnlyWithItsKey()
    {
        string screen = Run("goto keydoor", "click keydoor");
        Assert.Contains("plays Look", screen);
        Assert.Contains("[ The door is closed ]", screen);
        Run("goto key", "click key", "goto keydoor", "click keydoor", "wait 1");
        Assert.InRange(scene.Yaw("keydoor"), 80, 98);
    }

    [Fact]
    public void KeyOfAnotherNameLeavesTheDoorShut()
    {
        // The keyed door object is named CellarKey, so renaming the key shows that the match goes
        // by name.
        Label("key").name = "Cellar";
        Assert.Contains("The door is closed", Run("goto key", "click key", "goto keydoor", "click keydoor", "wait 1"));
        Assert.Equal(270, scene.Yaw("keydoor"));
    }

    [Fact]
    public void KeyJoinsKeysAndShowsShrunkUntilCleared()
    {
        Assert.Contains("slot=[CellarKey] keys=[CellarKey]", Run("goto key", "click key"));
        // After pickup the key is expected to be shown at a fifth of its scale.
        Assert.Equal(0.2f, Label("key").transform.localScale.x, 3);
        Assert.Contains("slot=[] keys=[CellarKey]", Run("wait 4"));
        // A destroyed object converts to false through Object's implicit bool, even though the
        // label still holds it.
        Assert.False(Label("key"));
    }

    [Fact]
    public void PaperShowsAndANewPickupReplacesIt()
    {
        Assert.Contains("[ Got a key ]", Run("goto paper1", "click paper1"));
        Assert.Contains("slot=[Paper1]", Run("wait 3"));
        // Paper2 replaces paper1 in the slot and paper1 is destroyed; at 3.9 s paper2 is still
        // shown, and it clears by 4.1 s.
        Assert.Contains("slot=[Paper2]", Run("goto paper2", "click paper2", "wait 3.9"));
        Assert.False(Label("paper1"));
        Assert.Contains("slot=[]", Run("wait 0.2"));
    }

    [Fact]
    public void FlashlightBatteryDrainsToZeroAndTheLightFollows()
    {
        Assert.Contains("[ Got a flashlight ]", Run("goto flashlight", "click flashlight"));
        Assert.True(scene.player.handFlashLight.gameObject.activeSelf);
        // The value 7.84 is the scene's intensity of 8 times 98/100.
        Assert.Contains("battery=98 light=7.84", Run("wait 2"));
        Assert.Contains("[ Battery 98% ]", Run("wait 2.1"));
        // About 250 s of drain takes the reading to zero; the next check waits 5 s more.
        Assert.Contains("[ Battery 0% ]", Run("wait 250"));
        Assert.Contains("battery=0 light=0", Run("wait 5"));
        Assert.Contains("Got a battery", Run("goto battery1", "click battery1"));
    }

    [Fact]
    public void BatteryNeedsTheFlashlightAndItsSurplusDrainsFirst()
    {
        Assert.Contains("You do not have a flashlight", Run("goto battery1", "click battery1"));
        Assert.Equal("Battery", Label("battery1").tag);
        Assert.Contains("Got a battery", Run("goto flashlight", "click flashlight", "goto battery1", "click battery1"));
        // Above 100, the HUD is expected to show 100% and the light to stay at the full 8 while
        // the counter reads 110.
        Assert.Contains("[ Battery 100% ]", Run("wait 4.1"));
        Assert.Contains("battery=110 light=8", Run("wait 0.1"));
    }

    [Fact]
    public void ExitDoorOpensThenTheWinnerCameraTakesOver()
    {
        Run("goto flashlight", "click flashlight", "wait 4.1", "goto exit", "click exit");
        Assert.Contains("[ Battery 98% ]", Run("wait 1.9"));
        Assert.InRange(scene.Yaw("exit"), 170, 185);
        string screen = Run("wait 0.2");
        Assert.StartsWith("t=", screen);
        Assert.Contains("camera=winner", screen);
    }

    [Fact]
    public void TouchingOnlyTheMonsterEndsTheGame()
    {
        // The trailing space tells "camera=game" apart from "camera=game over".
        Assert.Contains("camera=game ", Run("touch key"));
        Assert.Contains("camera=game over", Run("touch monster"));
    }

    [Fact]
    public void EachMessageShowsForFourSeconds()
    {
        Run("goto keydoor", "click keydoor", "wait 3", "goto flashlight", "click flashlight");
        Assert.Contains("[ Got a flashlight ]", Run("wait 3.9"));
        Assert.Contains("[ Battery 98% ]", Run("wait 0.2"));
    }

    [Fact]
    public void GateEasesOpenWhileInsideAndBackFromWhereItIs()
    {
        // Here 0.2 s is 12 frames. The later "wait 0.02" runs a single frame, so the gate's
        // movement in one frame is measured from wherever it stopped.
        Run("enter gate", "wait 0.2");
        float opening = scene.Yaw("gate");
        Assert.InRange(opening, 40, 43);
        Run("leave gate", "wait 0.02");
        float closing = scene.Yaw("gate");
        Assert.InRange(closing, 30, opening);
        Run("enter gate", "wait 0.02");
        Assert.InRange(scene.Yaw("gate"), closing, 90);
        Run("leave gate", "wait 2");
        Assert.InRange(scene.Yaw("gate"), 0, 1);
    }

    [Fact]
    public void MonsterAppearsAtTheMainPointThenHidesAfterThirtySeconds()
    {
        scene = new Scene(100);
        var zone = Label("zone").GetComponent<StartEnemig>();
        // The constructor's frame has already run the zone's Start, so these renderers are
        // expected to be off before any command.
        Assert.All(new Component[] { zone, zone.aparece, zone.aparece1 }, c => Assert.False(c.GetComponent<Renderer>().enabled));
        Assert.Contains("monster=(33,5) sounds=[monster]", Run("enter zone"));
        Assert.Equal(55, zone.probability);
        Assert.Contains("monster=hidden sounds=[player]", Run("wait 30"));
        // On hiding, the monster is expected back at its starting z of -20.
        Assert.Equal(-20, Label("monster").transform.position.z);
    }

    [Fact]
    public void ZoneChanceRules()
    {
        var zone = Label("zone").GetComponent<StartEnemig>();
        // Starting from the default chance of 50, each call is expected to give these values in
        // turn.
        foreach (int kept in new[] { 28, 16, 9 })
        {
            zone.changeProbability();
            Assert.Equal(kept, zone.probability);
        }

        // With a chance of 0, the monster must stay hidden however many times the zone is entered.
        scene = new Scene(0);
        for (int i = 0; i < 1000; i++)
            Assert.Contains("monster=hidden", Run("enter zone"));

        scene = new Scene(100);
        zone = Label("zone").GetComponent<StartEnemig>();
        // A probability driven to 0 is expected to be back at 100 after one entry, and a chance of
        // 100 to both show the monster and stay at 100.
        zone.probability = 0;
        Run("enter zone");
        Assert.Equal(100, zone.probability);
        Run("enter zone");
        zone.probability = 100;
        Assert.Contains("monster=(33,5)", Run("enter zone"));
        Assert.Equal(100, zone.probability);
    }
}
