using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each job of ../shared/JOBS.md driven through the example's own scene and commands.
public class JobTests
{
    readonly Scene scene = new Scene();

    [Fact]
    public void ClickOpensAPlainDoorOnlyFromWithinReach()
    {
        scene.Run("click door");
        scene.Run("wait 1");
        Assert.Equal(0, scene.Yaw("door"));

        scene.Run("goto door");
        scene.Run("click door");
        scene.Run("wait 1");
        Assert.InRange(scene.Yaw("door"), 170, 185);
        Assert.Equal("DoorOpen", scene.labels["door"].tag);
    }
}
