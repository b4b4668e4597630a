/*
 * Drives a boss that spans several grid tiles, turning damage and player actions into tile events
 * that play strictly one at a time. Update starts the head of mEventQueue whenever no event is
 * active, and refreshes the boss and attack cell indexes after the tile moves. Damage runs a
 * matching or default damage event, and falling health queues ground-pound stages in order, each
 * getting its data only when it leaves the queue. Each time ten player actions build up, an infect
 * event may target a random eligible tile in the attack area. Zero health locks the queue until
 * OnUsedCallback or OnDestroyCallback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// One ground-pound stage: once health falls to HealthLevel, the event named AttackName is queued
/// and NewIdleAnimation, if set, becomes the idle clip.
/// </summary>
[Serializable]
public class GorillaGroundPoundEventData
{
    public string GroundPoundDamageType = "GroundPound";
    public string GroundPoundReplaceType = "ZombieTile";
    public string AttackName;
    public string ReplaceTileType;
    public float HealthLevel;
    public float ReplacePercent;
    public AnimationClip NewIdleAnimation;
}

[AddComponentMenu("Tile/Tile Scripts/Boss Zombie Tile 01")]
public class BossZombieTile01 : TileCallbackObject 
{
	List<string> replaceTypes;

    public GridIndexOffset[] BossTileOffsets;
    public GridIndexOffset[] AttackTileOffsets;
    
    /// <summary>
    /// Grid index for each BossTileOffsets entry at the same position, or -1 where no tile lies at
    /// that offset.
    /// </summary>
    int[] mTileIndexes;
    int[] mAttackIndexes;
    
    /// <summary>
    /// Compared against GridIndex in Update so the index arrays are recomputed only after the boss
    /// moves.
    /// </summary>
    int mLastGridIndex;

    public bool mDrawDebug = false;

	/// <summary>
	/// Set when health reaches zero; while set, damage adds no events and player actions do not
	/// count down the invasion.
	/// </summary>
	bool mEventQueueLocked = false;
	
	/// <summary>
	/// Pending events, run first-in first-out from Update so no two of them overlap.
	/// </summary>
	List<TileEvent> mEventQueue = new List<TileEvent>(4);

    public AnimationClip DefaultIdle;
    public AnimationClip DamageStageOneIdle;
    public AnimationClip DamageStageTwoIdle;
	
	public string InfectNorthEventName;
	BossZombieTile01_InfectOtherEvent mInfectNorth;
	
	public string InfectSouthEventName;
	BossZombieTile01_InfectOtherEvent mInfectSouth;
	
	public string InfectWestEventName;
	BossZombieTile01_InfectOtherEvent mInfectWest;
	
	public string InfectEastEventName;
	BossZombieTile01_InfectOtherEvent mInfectEast;

	/// <summary>
	/// Player actions left before the next infect attempt; reset to 10 each time it reaches zero or
	/// below.
	/// </summary>
	int mInvasionCount = 10;
	List<int> mSurvivorIndexes = new List<int>(12);

	public List<string> GroundPoundAttackTileTypes;
	public GorillaGroundPoundEventData[] GroundPoundEvents;
	/// <summary>
	/// Next stage to trigger by health; mGroundPoundDamageIndex counts separately, so the nth
	/// GorillaGroundPoundEvent taken from the queue gets the nth GroundPoundEvents entry.
	/// </summary>
	int mGroundPoundEventIndex = 0;
    int mGroundPoundDamageIndex = 0;

    public bool PreventDeath = true;

	public override void AwakeBody () 
	{
		base.AwakeBody();
		
		// Index arrays are sized to match the offset arrays, which FindBossIndexes and
		// FindAttackIndexes fill position by position.
		mAttackIndexes = new int[AttackTileOffsets.Length];
        mTileIndexes = new int[BossTileOffsets.Length];
		
		// The as cast leaves a field null if the named event is not a
		// BossZombieTile01_InfectOtherEvent.
		mInfectNorth = TileObject.GetEventByName(InfectNorthEventName) as BossZombieTile01_InfectOtherEvent;
		mInfectSouth = TileObject.GetEventByName(InfectSouthEventName) as BossZombieTile01_InfectOtherEvent;
		mInfectWest = TileObject.GetEventByName(InfectWestEventName) as BossZombieTile01_InfectOtherEvent;
		mInfectEast = TileObject.GetEventByName(InfectEastEventName) as BossZombieTile01_InfectOtherEvent;

        int numUsedEvents = 0;
        string[] usedEvents = new string[GroundPoundEvents.Length];
        // Hooks SuperAttackCallback once per distinct AttackName; for stages named A, A, B the
        // second A is skipped and numUsedEvents ends at 2.
        foreach (GorillaGroundPoundEventData eventData in GroundPoundEvents)
        {
            bool alreadyHooked = false;
            for (int i = 0; i < numUsedEvents; i++)
            {
                if (usedEvents[i] == eventData.AttackName)
                {
                    alreadyHooked = true;
                    break;
                }
            }
            if (alreadyHooked)
                continue;

            TileEvent tEvent = TileObject.GetEventByName(eventData.AttackName);
            tEvent.Callback = SuperAttackCallback;
            usedEvents[numUsedEvents++] = eventData.AttackName;
        }
	}
    void Update()
    {
		// Waiting for ActiveEvent to clear keeps queued events from interrupting one that is
		// playing.
		if ((mEventQueue.Count > 0) && (TileObject.ActiveEvent == null))
		{
            GorillaGroundPoundEvent grEvent = mEventQueue[0] as GorillaGroundPoundEvent;
            if (grEvent != null)
            {
                grEvent.EventData = GroundPoundEvents[mGroundPoundDamageIndex];
                mGroundPoundDamageIndex++;
            }

	        // Stops any CheckEventAnimationComplete coroutine still running on this event before
	        // it starts again.
	        mEventQueue[0].StopCoroutine("CheckEventAnimationComplete");
	        mEventQueue[0].DoEvent();
	        
	        mEventQueue.RemoveAt(0);
		}

        if (mLastGridIndex == TileObject.GridIndex)
            return;

        mLastGridIndex = TileObject.GridIndex;
        FindBossIndexes();
		FindAttackIndexes();
    }

    void OnDrawGizmos()
    {
        if (!mDrawDebug)
            return;

        Gizmos.color = new Color(0, 0, 1, 0.4f); // Blue for attack indexes.
        for (int i = 0; i < mAttackIndexes.Length; i++)
        {
            if (mAttackIndexes[i] == -1)
                continue;

            Gizmos.DrawSphere(TileObject.GameGrid.GetPositionFromIndex(mAttackIndexes[i]), 0.5f);
        }

        Gizmos.color = new Color(1, 0, 0, 0.4f); // Red for boss indexes.
        for (int i = 0; i < mTileIndexes.Length; i++)
        {
            if (mTileIndexes[i] == -1)
                continue;

            Gizmos.DrawSphere(TileObject.GameGrid.GetPositionFromIndex(mTileIndexes[i]), 0.5f);
        }

        Gizmos.color = new Color(0, 1, 0, 0.4f); // Green for collider.
        CapsuleCollider col = collider as CapsuleCollider;
        Gizmos.DrawSphere(gameObject.transform.position + col.center, col.radius);
    }

    /// <summary>
    /// Resets all per-use state so a reused tile starts with the default idle, fresh indexes, an
    /// unlocked empty queue and the first ground-pound stage.
    /// </summary>
    public override void OnUsedCallback()
    {
        base.OnUsedCallback();
        if (replaceTypes == null)
        {
            replaceTypes = new List<string>(4);
            replaceTypes.Add("CopTile");
            replaceTypes.Add("CivTile");
            replaceTypes.Add("ScienceTile");
            replaceTypes.Add("SoldierTile");
        }
		
		TileObject.IdleAnimationClips[0] = DefaultIdle;
        mLastGridIndex = TileObject.GridIndex;
        FindBossIndexes();
		FindAttackIndexes();
		mEventQueueLocked = false;
		mEventQueue.Clear();
		mGroundPoundEventIndex = 0;
        mGroundPoundDamageIndex = 0;
    }

	/// <summary>
	/// Runs the first DamageEvent whose DamageTypes contains damageType, else the default; it plays
	/// at once only when nothing is active and nothing is queued, so it never jumps ahead of
	/// waiting events.
	/// </summary>
	void AddDamageEvent(string damageType)
	{
        bool found = false;
 		// The default below also serves when DamageEvents is null or empty.
 		if ((TileObject.DamageEvents != null) && (TileObject.DamageEvents.Length > 0))
        {
            // First try to do an event specific to the damage type.
            foreach (DamageEvent devent in TileObject.DamageEvents)
            {
                foreach (string str in devent.DamageTypes)
                {
                    if (str == damageType)
                    {
                        found = true;
                        if (TileObject.ActiveEvent == null && mEventQueue.Count == 0) 
                        {
                            devent.StopCoroutine("CheckEventAnimationComplete");
                            devent.DoEvent();
                        }
                        else
                            mEventQueue.Add(devent);
						
                        break;
                    }
                }

                if (found)
                    break;
            }
        }

            // If we haven't done an event yet, try default.
            if (!found && TileObject.DefaultDamageEvent != null)
            {
                if (TileObject.ActiveEvent == null && mEventQueue.Count == 0) 
                { 
                    TileObject.DefaultDamageEvent.StopCoroutine("CheckEventAnimationComplete");
                    TileObject.DefaultDamageEvent.DoEvent();
                }
                else
                    mEventQueue.Add(TileObject.DefaultDamageEvent);
            }
	}

    public override void OnDamagedCallback(Tile attacker, float amount, string damageType)
    {
        // Events for this hit are added before the health checks, so a ground-pound stage queued
        // by the same hit plays after its damage reaction.
        base.OnDamagedCallback(attacker, amount, damageType);

		if (mEventQueueLocked)
			return;

        AddDamageEvent(damageType);

        if (TileObject.GetCurrentHealth() <= 0.0f)
        {
            // With PreventDeath the boss stays on the grid at zero health, and the lock stops any
            // further events from hits.
            if (PreventDeath)
                TileObject.PreventDeathEvent();

            mEventQueueLocked = true; 

            return;
        }

        // Only one stage can trigger per hit: with HealthLevel 75 then 50, a hit taking health
        // from 100 to 40 queues stage 0 only, and stage 1 follows on the next hit since 40 is at
        // or below 50, so stages need descending HealthLevel.
        if (mGroundPoundEventIndex < GroundPoundEvents.Length && TileObject.GetCurrentHealth() <= GroundPoundEvents[mGroundPoundEventIndex].HealthLevel)
        {
            if (GroundPoundEvents[mGroundPoundEventIndex].NewIdleAnimation != null)
                TileObject.IdleAnimationClips[0] = GroundPoundEvents[mGroundPoundEventIndex].NewIdleAnimation;

            mEventQueue.Add(TileObject.GetEventByName(GroundPoundEvents[mGroundPoundEventIndex].AttackName));

			mGroundPoundEventIndex++;
			return;
		}
	}
	
	void SuperAttackCallback()
	{

	}

    public override void OnDestroyCallback()
    {
        base.OnDestroyCallback();
        // Clearing and unlocking here leaves no stale events or lock behind if the tile is later
        // reused.
        mEventQueue.Clear();
		mEventQueueLocked = false;
        if (TileObject.GameGrid == null)
            return;

        // Kill attached boss tiles.
        foreach (int idx in mTileIndexes)
        {
            if (idx < 0)
                continue;

            if (TileObject.GameGrid.GridTiles[idx] == null)
                continue;

            if (idx == TileObject.GridIndex)
                continue;

            TileObject.GameGrid.KillTile(idx);
        }
    }
	
	public override void OnPlayerActionCallback (int numActions)
	{
		base.OnPlayerActionCallback(numActions);
		
		if (mEventQueueLocked)
			return;
		
		// Surplus actions are dropped: a count of 2 with 5 actions goes to -3, then resets to 10.
		mInvasionCount -= numActions;
		if (mInvasionCount <= 0)
		{
			mInvasionCount = 10;
			mSurvivorIndexes.Clear();
			
			// A candidate must be a found cell holding a tile that is not a zombie or invisible,
			// and, when GroundPoundAttackTileTypes is non-empty, whose type it lists.
			foreach (int idx in mAttackIndexes)
			{
                if (idx == -1)
                    continue;

				if (TileObject.GameGrid.GridTiles[idx] == null)
					continue;
				
				if (TileObject.GameGrid.GridTiles[idx].Blueprint.IsZombie)
					continue;
				
				if (TileObject.GameGrid.GridTiles[idx].TileType == "InvisibleWildcard")
					continue;
				
				if (TileObject.GameGrid.GridTiles[idx].TileType == "InvisibleNonWildcard")
					continue;
				
				if (GroundPoundAttackTileTypes.Count > 0 && !GroundPoundAttackTileTypes.Contains(TileObject.GameGrid.GridTiles[idx].TileType))
					continue;
				
				
				mSurvivorIndexes.Add(idx);
			}
			
			// With no candidates nothing is queued, but the counter has already reset, so the next
			// try waits another ten actions.
			if (mSurvivorIndexes.Count == 0)
				return;
			
			// Random.Range with int bounds excludes the maximum, so every candidate can be picked
			// with equal chance.
			int survivorIndex = mSurvivorIndexes[UnityEngine.Random.Range(0, mSurvivorIndexes.Count)];
			// Grid indexes are row-major: with 8 columns, index 19 is row 2, column 3.
			int survivorRow = survivorIndex / TileObject.GameGrid.NumberOfColumns;
			int survivorColumn = survivorIndex % TileObject.GameGrid.NumberOfColumns; 
			int row = TileObject.GridIndex / TileObject.GameGrid.NumberOfColumns;
			int column = TileObject.GridIndex % TileObject.GameGrid.NumberOfColumns;

            // Tests run north, west, east, then south as fallback, so a survivor that matches
            // several goes to the first; boss at index 42 (row 5, column 2) and survivor 19 (row
            // 2) gives north because 2 + 3 equals 5.
            if ((survivorRow + 2 == row) || (survivorRow + 3 == row))
			{
				mInfectNorth.InfectIndex = survivorIndex;
				mEventQueue.Add(mInfectNorth);
			}
            else if ((survivorColumn + 1 == column) || (survivorColumn + 2 == column))
            {
                mInfectWest.InfectIndex = survivorIndex;
                mEventQueue.Add(mInfectWest);
            }
            else if ((survivorColumn - 2 == column) || (survivorColumn - 3 == column))
            {
                mInfectEast.InfectIndex = survivorIndex;
                mEventQueue.Add(mInfectEast);
            }
            else
			{
				mInfectSouth.InfectIndex = survivorIndex;
				mEventQueue.Add(mInfectSouth);
			}
		}
	}
	
    void FindBossIndexes()
    {
        // Without a grid the previous indexes stay unchanged.
        if (TileObject.GameGrid == null)
            return;

        for (int i = 0; i < BossTileOffsets.Length; i++)
        {
            // Offsets are measured from the boss tile's own position, so the results follow the
            // boss when it moves.
            Tile search = TileObject.GameGrid.GetTileFromOffset(TileObject, BossTileOffsets[i].XOffset, BossTileOffsets[i].YOffset);
            if (search != null)
                mTileIndexes[i] = search.GridIndex;
            else
                mTileIndexes[i] = -1; // Didn't find an appropriate tile.
        }
    }
	
	void FindAttackIndexes()
	{
        if (TileObject.GameGrid == null)
            return;

        for (int i = 0; i < AttackTileOffsets.Length; i++)
        {
            // Same lookup as FindBossIndexes, for the cells that player-action infections can
            // target.
            Tile search = TileObject.GameGrid.GetTileFromOffset(TileObject, AttackTileOffsets[i].XOffset, AttackTileOffsets[i].YOffset);
            if (search != null)
                mAttackIndexes[i] = search.GridIndex;
            else
                mAttackIndexes[i] = -1; // Didn't find an appropriate tile.
        }
	}
}
