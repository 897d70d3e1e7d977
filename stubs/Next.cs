// Stand-in for the game's network client (Next.*) and what its game server sends: the host types
// the server's messages, and the client hands them to the game.
using System;
using System.Collections.Generic;
using Next.EntityPkg;
using Next.Packets;
using UnityEngine;

namespace Next.Packets
{
    public class Entity
    {
        public uint? uid, maxDots, kills, spawnTick;
        public byte? type;
        public float? x, y;
    }

    public class SessionResult
    {
        public int experienceGained, levelsGained, coinsGained;
        public List<int> itemsGained;
    }

    public class AccountSession
    {
        public SessionResult session;
    }
}

namespace Next.Util
{
    public static class Util
    {
        public static long GetNowInMillsecond() => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
}

namespace Next.EntityPkg
{
    public class NetEntity
    {
        public Entity latest;
        public NetworkModel model;
        public Entity GetFromTick() => latest;
    }

    /// <summary>The object that shows an entity.</summary>
    public class NetworkModel : MonoBehaviour
    {
        public NetEntity entity;

        protected void UpdatePostion()
        {
            Entity tick = entity.GetFromTick();
            transform.localPosition = new Vector3(tick.x ?? 0f, tick.y ?? 0f);
        }

        public void ClearFromEntity()
        {
            if (entity != null) entity.model = null;
            entity = null;
        }
    }
}

namespace Next.Game
{
    /// <summary>Keeps the last input so that a run can read it.</summary>
    public class InputManager
    {
        public float x, y;
        public bool fire, boost;

        public void OnJotstickMove(float x, float y, bool fire) { this.x = x; this.y = y; this.fire = fire; }
        public void OnBeginBoost(float x, float y) { this.x = x; this.y = y; boost = true; }
        public void OnEndBoost(float x, float y) { this.x = x; this.y = y; boost = false; }
    }

    /// <summary>Counts the server's ticks, each TickLength ms long.</summary>
    public class Replicator
    {
        public const int TickLength = 50;
        public uint tick;
        public long GetMsSinceTick(uint since, bool interpolate) => ((long)tick - since) * TickLength;
    }

    public class World
    {
        readonly Replicator replicator = new Replicator();
        public readonly Dictionary<uint, NetEntity> entities = new Dictionary<uint, NetEntity>();
        public Replicator GetReplicator() => replicator;
    }

    public class Game
    {
        public static Game currentGame;
        public readonly InputManager inputManager = new InputManager();
        public readonly World world = new World();

        public Action<Entity, uint> PlayerUpdated;
        public Action<AccountSession> PlayerDied;
        public Action<NetEntity> OrbAdded;

        // What the game server sends.
        public void ReceiveTick(uint tick) => world.GetReplicator().tick = tick;
        public void ReceivePlayer(Entity player, uint rank) => PlayerUpdated?.Invoke(player, rank);
        public void ReceiveDeath(AccountSession session) => PlayerDied?.Invoke(session);

        public void ReceiveOrb(uint id, Entity orb)
        {
            if (world.entities.TryGetValue(id, out NetEntity entity)) { entity.latest = orb; return; }
            world.entities[id] = entity = new NetEntity { latest = orb };
            OrbAdded?.Invoke(entity);
        }
    }
}
