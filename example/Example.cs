// The start: does Unity's part (the scene as the editor would hold it, and its frames) and the player's
// input, read from standard input one command a line.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Twitter;
using UnityEngine;

/// <summary>
/// // Boss: south-west cell.
/// </summary>
public static class Example
{
	// Row 4, column 3: the boss's south-west cell.
	public const int BossIndex = 35;

	/// <summary>
	/// A board of 8 columns and 8 rows, the 2x2 boss on it and survivors and zombies around it, each
	/// tile used on its cell. Returns the boss's tile.
	/// </summary>
	public static Tile BuildScene()
	{
		// Adding the component to an active object runs its Awake at once, so GridTiles (8 × 8 =
		// 64 cells) exists before the loop below fills it.
		TileGrid grid = new GameObject("Board").AddComponent<TileGrid>();

		var boss = new GameObject("Boss");
		// While the object is inactive, Awake waits for every component added to it.
		// SetActive(true) below runs those Awake calls only after the script's fields and the
		// events are set.
		boss.SetActive(false);
		Tile bossTile = boss.AddComponent<Tile>();
		bossTile.TileType = "Boss";
		bossTile.Blueprint.IsZombie = true;
		// Bite and Claw play "Bite" and Bullet plays "Shot". The tests expect a type on neither
		// list, such as "Acid", to play DefaultDamageEvent "Hurt".
		bossTile.DamageEvents = new[] { AddEvent<DamageEvent>(boss, "Bite"), AddEvent<DamageEvent>(boss, "Shot") };
		bossTile.DamageEvents[0].DamageTypes = new[] { "Bite", "Claw" };
		bossTile.DamageEvents[1].DamageTypes = new[] { "Bullet" };
		bossTile.DefaultDamageEvent = AddEvent<DamageEvent>(boss, "Hurt");
		// The names built here (InfectNorth and so on) are the ones given below as
		// InfectNorthEventName to InfectEastEventName, so the two must stay in step.
		foreach (string side in new[] { "North", "South", "West", "East" })
			AddEvent<BossZombieTile01_InfectOtherEvent>(boss, "Infect" + side);
		AddEvent<GorillaGroundPoundEvent>(boss, "PoundOne");
		AddEvent<GorillaGroundPoundEvent>(boss, "PoundTwo");
		boss.AddComponent<CapsuleCollider>();

		var script = boss.AddComponent<BossZombieTile01>();
		// East, north and north-east of the boss's cell. From cell 35 these are 35 + 1 = 36, 35 -
		// 8 = 27 and 35 + 1 - 8 = 28.
		script.BossTileOffsets = Offsets(1, 0, 0, -1, 1, -1);
		// Four cells on each side, in the two rows or columns beyond the 2x2 block. From row 4,
		// column 3 every one stays on the 8x8 board; for example, east (3, 0) is cell 38.
		script.AttackTileOffsets = Offsets(0, -2, 1, -2, 0, -3, 1, -3, // north
			-1, 0, -1, -1, -2, 0, -2, -1, // west
			2, 0, 2, -1, 3, 0, 3, -1, // east
			0, 1, 1, 1, 0, 2, 1, 2); // south
		script.DefaultIdle = Clip("Idle");
		script.DamageStageOneIdle = Clip("IdleHurt");
		script.DamageStageTwoIdle = Clip("IdleBadlyHurt");
		script.InfectNorthEventName = "InfectNorth";
		script.InfectSouthEventName = "InfectSouth";
		script.InfectWestEventName = "InfectWest";
		script.InfectEastEventName = "InfectEast";
		script.GroundPoundAttackTileTypes = new List<string> { "CopTile", "CivTile", "ScienceTile", "SoldierTile" };
		// Health levels out of MaxHealth 100. In the tests, 30 damage leaves 70, which is below
		// 75, so the idle becomes IdleHurt and PoundOne plays.
		script.GroundPoundEvents = new[]
		{
			new GorillaGroundPoundEventData { AttackName = "PoundOne", HealthLevel = 75, NewIdleAnimation = script.DamageStageOneIdle },
			new GorillaGroundPoundEventData { AttackName = "PoundTwo", HealthLevel = 50, NewIdleAnimation = script.DamageStageTwoIdle },
		};
		boss.SetActive(true);

		// Cells take these types in turn by i % 5. For example, cell 34 gets 34 % 5 = 4, a
		// ZombieTile.
		string[] types = { "CopTile", "CivTile", "ScienceTile", "SoldierTile", "ZombieTile" };
		for (int i = 0; i < grid.GridTiles.Length; i++)
		{
			// The boss's own cell is filled last, at the end of the method.
			if (i == BossIndex)
				continue;

			// True for cells 36, 27 and 28. These become separate "Boss" tiles that count as
			// zombies, so Draw prints B for them.
			bool bossCell = script.BossTileOffsets.Any(o => i == BossIndex + o.XOffset + o.YOffset * grid.NumberOfColumns);
			Tile tile = new GameObject(bossCell ? "Boss" : types[i % types.Length]).AddComponent<Tile>();
			tile.TileType = tile.name;
			tile.Blueprint.IsZombie = bossCell || tile.TileType == "ZombieTile";
			grid.UseTile(tile, i);
		}
		// Used after the loop, so every other cell already holds its tile when the boss's
		// OnUsedCallback runs.
		grid.UseTile(bossTile, BossIndex);
		return bossTile;
	}

	static T AddEvent<T>(GameObject owner, string eventName) where T : TileEvent
	{
		T tEvent = owner.AddComponent<T>();
		tEvent.EventName = eventName;
		tEvent.Clip = Clip(eventName);
		return tEvent;
	}

	static AnimationClip Clip(string clipName)
	{
		return new AnimationClip { name = clipName, length = 0.3f };
	}

	// Pairs of x and y.
	static GridIndexOffset[] Offsets(params int[] xy)
	{
		var offsets = new GridIndexOffset[xy.Length / 2];
		for (int i = 0; i < offsets.Length; i++)
			offsets[i] = new GridIndexOffset { XOffset = xy[2 * i], YOffset = xy[2 * i + 1] };
		return offsets;
	}

	/// <summary>
	/// Runs frames until what was queued has played out: two frames in a row with no coroutine running.
	/// </summary>
	public static void RunFrames()
	{
		// The Sleep sits in the increment slot and runs after each frame. A frame with a coroutine
		// running resets the count. Two idle frames are needed because a finished event can leave
		// another queued, and that one only starts on the next frame.
		for (int idle = 0; idle < 2; Thread.Sleep(1))
			idle = EngineHost.RunFrame() ? 0 : idle + 1;
	}

	static void Main()
	{
		Tile boss = BuildScene();
		TileGrid grid = boss.GameGrid;

		// As the inspector would hold them; unset tokens stay empty.
		UserTwitterData twitter = UserTwitterData.Singleton;
		twitter.CONSUMER_KEY = Environment.GetEnvironmentVariable("TWITTER_CONSUMER_KEY") ?? twitter.CONSUMER_KEY;
		twitter.CONSUMER_SECRET = Environment.GetEnvironmentVariable("TWITTER_CONSUMER_SECRET") ?? twitter.CONSUMER_SECRET;
		twitter.ACCESS_TOKEN = Environment.GetEnvironmentVariable("TWITTER_ACCESS_TOKEN");
		twitter.ACCESS_TOKEN_SECRET = Environment.GetEnvironmentVariable("TWITTER_ACCESS_TOKEN_SECRET");
		API.PostTweetURL = Environment.GetEnvironmentVariable("TWITTER_URL") ?? API.PostTweetURL;

		RunFrames();
		Draw(boss);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			// The command and the rest are split apart. For "damage 30 Bullet", words is
			// ["damage", "30 Bullet"] and args is ["30", "Bullet"].
			string[] words = line.Trim().Split(' ', 2);
			string rest = words.Length > 1 ? words[1] : "";
			string[] args = rest.Split(' ');
			// The number must not be negative. Move and kill also index GridTiles, so for them it
			// must be below 64. "kill 64" is rejected, while "frames 64" passes.
			bool numbered = int.TryParse(args[0], out int number) && number >= 0 && (number < grid.GridTiles.Length || !(words[0] is "move" or "kill"));
			// The "or" combines patterns inside "is", so the test is !numbered && (words[0] is one
			// of the five). The use, gizmos and tweet commands need no number.
			if (!numbered && words[0] is "damage" or "act" or "move" or "kill" or "frames")
			{
				Console.WriteLine("bad number: " + args[0]);
				continue;
			}

			switch (words[0])
			{
				// The damage type defaults to "" when it is left out.
				case "damage": boss.Damage(null, number, args.Length > 1 ? args[1] : ""); break;
				case "act": grid.PlayerAction(number); break;
				case "move":
					// Once the boss is killed its cell holds null, so move does nothing.
					if (grid.GridTiles[boss.GridIndex] == boss)
						grid.MoveTile(boss.GridIndex, number);
					break;
				case "kill":
					// KillTile reads the tile on the cell, so an empty cell is skipped.
					if (grid.GridTiles[number] != null)
						grid.KillTile(number);
					break;
				// Puts the boss back on its last GridIndex at full health, even after it was
				// killed.
				case "use": grid.UseTile(boss, boss.GridIndex); break;
				case "gizmos":
					boss.GetComponent<BossZombieTile01>().mDrawDebug = true;
					EngineHost.DrawGizmos();
					break;
				case "tweet": twitter.PostTweet(rest); break;
				case "frames":
					// Runs exactly that many frames. RunFrames after the switch still runs on
					// until idle.
					for (int i = 0; i < number; i++)
						EngineHost.RunFrame();
					break;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					// Skips the frames and the redraw.
					continue;
			}
			RunFrames();
			Draw(boss);
		}
	}

	// B the boss, Z a zombie, o a survivor, . an empty cell.
	static void Draw(Tile boss)
	{
		TileGrid grid = boss.GameGrid;
		for (int i = 0; i < grid.GridTiles.Length; i++)
		{
			Tile tile = grid.GridTiles[i];
			// "Boss" is checked first because the boss's cells are zombies too.
			Console.Write(tile == null ? '.' : tile.TileType == "Boss" ? 'B' : tile.Blueprint.IsZombie ? 'Z' : 'o');
			if (i % grid.NumberOfColumns == grid.NumberOfColumns - 1)
				Console.WriteLine();
		}
		Console.WriteLine("boss health " + boss.GetCurrentHealth() + ", idle " + boss.IdleAnimationClips[0].name);
	}
}
