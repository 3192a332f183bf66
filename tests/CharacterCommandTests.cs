/*
 * Tests the character command language: Call_C runs a "$"-separated list of commands on a mob, and
 * query commands write their answer into the Animator integer parameter named by the second
 * argument. Ask joins the call and the read, so each assertion checks what one command string
 * leaves in "answer". The mob and its scene come from TalkTests.Mob(-1), and xUnit builds a new
 * class instance for every test, so every test starts from a fresh mob.
 */
using UnityEngine;
using Xunit;

public class CharacterCommandTests : TestBase
{
    // The mob stands 1 m left of and 1 m ahead of the player, facing away; it is noon.
    readonly MobCharacters mob;

    public CharacterCommandTests() => mob = TalkTests.Mob(-1);

    int Ask(string commands)
    {
        mob.Call_C(commands, "answer");
        return mob.GetComponent<Animator>().GetInteger("answer");
    }

    [Fact]
    public void EachDollarSeparatedCommandRunsWithItsArguments()
    {
        // The commands run left to right: 5 is written, 4 added for 9, 2 taken away for 7, and the
        // read puts 7 into "answer".
        Assert.Equal(7, Ask("witeToCharacterParam(love,5)$addToCharacterParam(love,4)$decFromCharacterParam(love,2)$readFromCharacterParam(love)"));
        Assert.Equal(0, Ask("readFromCharacterParam(hate)"));
    }

    [Fact]
    public void ReadFromFlagsSetsTheParameterFromTheSavedFlag()
    {
        Assert.Equal(1, Ask("writeToFlags(7,true)$readFromFlags(7)"));
        Assert.Equal(0, Ask("writeToFlags(7,0)$readFromFlags(7)"));
        // Flag 0 reads as 1 without being written first.
        Assert.Equal(1, Ask("readFromFlags(0)"));
    }

    [Fact]
    public void QueriesAboutFlagsThePlayerAndTheTimeSetTheParameter()
    {
        Assert.Equal(1, Ask("writeToCharacterFlags(met,yes)$readFromCharacterFlags(met,yes)"));
        Assert.Equal((0, 0), (Ask("readFromCharacterFlags(met,no)"), Ask("readFromCharacterFlags(gone,yes)")));
        // With the player 1 m to the side and 1 m ahead, the distance is √2 ≈ 1.41 m: within 2 but
        // not within 1.
        Assert.Equal((1, 0), (Ask("isNearPlayer(2)"), Ask("isNearPlayer(1)")));
        Assert.Equal((0, 1), (Ask("isPlayerFront()"), Ask("isPlayerRight()")));
        Assert.Equal((1, 0), (Ask("isBetweenTime(500,700)"), Ask("isBetweenTime(700,900)")));
        Assert.Equal((1, 0), (Ask("isDayTimeType(0,1)"), Ask("isDayTimeType(2,3)")));
        // checkActionTimer(1) reads 0 right after resetActionTimer, and 70 frames later reads 1.
        Assert.Equal((1, 0), (Ask("isTryal()"), Ask("resetActionTimer()$checkActionTimer(1)")));
        Host.Step(70);
        Assert.Equal(1, Ask("checkActionTimer(1)"));
    }

    [Fact]
    public void PlayerCommandsChangeThePlayer()
    {
        Player player = GameScene.instance.player;
        mob.Call_C("setPlayerSpeed(9)$setPlayerJumpPower(3)$addImmortalToPlayer(true)$vrLock()$setCameraDistance(50)", "");
        Assert.Equal(new[] { 9f, 3f, 50f }, new[] { player.moveSpeed, player.jumpPower, player.mainCamera.farClipPlane });
        Assert.True(player.immortal && player.canRespawn && player.isLockVR);

        // "dead" stays 0 after startPlayerDieGaze until the player's HP reaches 0, then turns 1 a
        // frame later.
        mob.Call_C("vrUnlock()$startPlayerDieGaze()", "dead");
        Host.Step();
        Assert.Equal((false, 0), (player.isLockVR, mob.GetComponent<Animator>().GetInteger("dead")));
        player.HP = 0;
        Host.Step();
        Assert.Equal(1, mob.GetComponent<Animator>().GetInteger("dead"));
    }
}
