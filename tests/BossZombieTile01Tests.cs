/*
 * These tests drive the boss through damage, player actions, kills, reuse and moves on the example
 * board. xUnit makes a new instance for each test, so the field initializer builds a fresh scene
 * every time. EngineHost's component list is static, though, so earlier scenes' behaviours keep
 * getting frames. That is why parallel runs are disabled. Each test acts, steps frames with
 * RunFrame or PlayOut, then checks ActiveEvent, the idle clip or GridTiles.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BossZombieTile01Tests
{
	Tile mBoss = Example.BuildScene();

	TileGrid Grid { get { return mBoss.GameGrid; } }

	BossZombieTile01 Script { get { return mBoss.GetComponent<BossZombieTile01>(); } }

	// Frames until the playing event is done; the frame after plays what waits in the queue.
	void PlayOut()
	{
		while (mBoss.ActiveEvent != null)
			EngineHost.RunFrame();
	}

	[Fact]
	public void DamagePlaysItsEventAtOnceQueuesTheNextAndFallsBackToTheDefault()
	{
		mBoss.Damage(null, 5, "Claw");
		Assert.Equal("Bite", mBoss.ActiveEvent.EventName);
		mBoss.Damage(null, 5, "Acid");
		Assert.Equal("Bite", mBoss.ActiveEvent.EventName);
		PlayOut();
		// PlayOut stops as soon as the first event ends. This frame starts the queued one.
		EngineHost.RunFrame();
		Assert.Equal("Hurt", mBoss.ActiveEvent.EventName);

		// With no specific events the default still plays.
		PlayOut();
		mBoss.DamageEvents = null;
		mBoss.Damage(null, 5, "Bite");
		Assert.Equal("Hurt", mBoss.ActiveEvent.EventName);
	}

	[Fact]
	public void AThresholdSwapsTheIdleAndPlaysItsAttackAndAtZeroTheBossStaysLocked()
	{
		// Health falls from 100 to 70, below the 75 threshold.
		mBoss.Damage(null, 30, "Bullet");
		Assert.Equal("IdleHurt", mBoss.IdleAnimationClips[0].name);
		PlayOut();
		EngineHost.RunFrame();
		var pound = Assert.IsType<GorillaGroundPoundEvent>(mBoss.ActiveEvent);
		Assert.Equal("PoundOne", pound.EventName);
		Assert.Same(Script.GroundPoundEvents[0], pound.EventData);

		// Health ends at -30, yet the test expects the boss to stay on its cell with no event
		// playing.
		mBoss.Damage(null, 100, "Bullet");
		Example.RunFrames();
		mBoss.Damage(null, 10, "Bullet");
		Assert.Null(mBoss.ActiveEvent);
		Assert.Same(mBoss, Grid.GridTiles[Example.BossIndex]);
	}

	[Fact]
	public void TheTenthActionInfectsASurvivorThroughTheEventOfItsSide()
	{
		// Only one survivor is left among the attack cells: three columns east of the boss.
		int east = Example.BossIndex + 3;
		foreach (GridIndexOffset offset in Script.AttackTileOffsets)
			Grid.GetTileFromOffset(mBoss, offset.XOffset, offset.YOffset).Blueprint.IsZombie = true;
		Grid.GridTiles[east].Blueprint.IsZombie = false;

		// The counts add up: 9 then 1 makes the tenth action.
		Grid.PlayerAction(9);
		EngineHost.RunFrame();
		Assert.Null(mBoss.ActiveEvent);
		Grid.PlayerAction(1);
		EngineHost.RunFrame();
		Assert.Equal("InfectEast", mBoss.ActiveEvent.EventName);
		PlayOut();
		Assert.True(Grid.GridTiles[east].Blueprint.IsZombie);
	}

	[Fact]
	public void KillingTheBossKillsItsOtherCells()
	{
		Grid.KillTile(Example.BossIndex);
		Assert.All(new[] { 35, 36, 27, 28 }, index => Assert.Null(Grid.GridTiles[index]));
		Assert.NotNull(Grid.GridTiles[34]);
	}

	[Fact]
	public void UsedAgainTheBossStartsClean()
	{
		mBoss.Damage(null, 30, "Bite");
		Grid.UseTile(mBoss, Example.BossIndex);
		Assert.Equal("Idle", mBoss.IdleAnimationClips[0].name);
		PlayOut();
		EngineHost.RunFrame();
		Assert.Null(mBoss.ActiveEvent);

		mBoss.Damage(null, 30, "Bite");
		PlayOut();
		EngineHost.RunFrame();
		Assert.Same(Script.GroundPoundEvents[0], Assert.IsType<GorillaGroundPoundEvent>(mBoss.ActiveEvent).EventData);
	}

	[Fact]
	public void AfterAMoveTheCellsAreRecomputedTheNextFrame()
	{
		// From cell 34 the other cells become 35, 26 and 27, so 26 is killed and 28 is left alone.
		Grid.MoveTile(Example.BossIndex, 34);
		EngineHost.RunFrame();
		Grid.KillTile(34);
		Assert.Null(Grid.GridTiles[26]);
		Assert.NotNull(Grid.GridTiles[28]);
	}
}
