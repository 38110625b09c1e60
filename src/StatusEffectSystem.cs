using System;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace NORDEVEX
{
    /// <summary>
    /// Keeps status indicators on their entities, counts them down and raises OnStopIndicator when
    /// one ends; the indicator entity is destroyed two updates later so listeners that defer their read
    /// (KnightOpenerBehavior's replaced pierce entry runs up to two frames after the stop) can still read it.
    /// </summary>
    public partial class StatusEffectSystem : SystemBase
    {
        private class Indicator
        {
            public StatusEffectCommand command;
            public float remaining;
        }

        private readonly List<Indicator> _indicators = new List<Indicator>();
        private readonly List<(Entity entity, int updates)> _toDestroy = new List<(Entity, int)>();

        public event Action<StatusEffectCommand> OnStopIndicator;

        /// <summary>Starts (or, for the same entity and status, restarts) an indicator; creates its entity when the command has none.</summary>
        public void StartIndicator(StatusEffectCommand command)
        {
            var running = _indicators.Find(x => x.command.entity == command.entity && x.command.statusID == command.statusID);
            if (running != null)
            {
                running.remaining = command.duration;
                return;
            }
            if (command.indicatorEntity == Entity.Null || !EntityManager.Exists(command.indicatorEntity))
            {
                command.indicatorEntity = EntityManager.CreateEntity();
            }
            if (!EntityManager.HasComponent<Translation>(command.indicatorEntity))
            {
                EntityManager.AddComponentData(command.indicatorEntity, new Translation { Value = PositionOf(command.entity) });
            }
            _indicators.Add(new Indicator { command = command, remaining = command.duration });
        }

        protected override void OnUpdate()
        {
            for (var i = _toDestroy.Count - 1; i >= 0; i--)
            {
                var (entity, updates) = _toDestroy[i];
                if (updates > 1)
                {
                    _toDestroy[i] = (entity, updates - 1);
                    continue;
                }
                if (EntityManager.Exists(entity))
                {
                    EntityManager.DestroyEntity(entity);
                }
                _toDestroy.RemoveAt(i);
            }

            var deltaTime = UnityEngine.Time.deltaTime;
            var ended = _indicators.FindAll(x =>
            {
                x.remaining -= deltaTime;
                if (EntityManager.Exists(x.command.entity) && EntityManager.HasComponent<Translation>(x.command.entity))
                {
                    EntityManager.SetComponentData(x.command.indicatorEntity, new Translation { Value = PositionOf(x.command.entity) });
                }
                return x.remaining <= 0f;
            });
            foreach (var indicator in ended)
            {
                _indicators.Remove(indicator);
                _toDestroy.Add((indicator.command.indicatorEntity, 2));
                OnStopIndicator?.Invoke(indicator.command);
            }
        }

        private float3 PositionOf(Entity entity)
        {
            return EntityManager.HasComponent<Translation>(entity) ? EntityManager.GetComponentData<Translation>(entity).Value : float3.zero;
        }
    }
}
