using System;
using System.Collections.Generic;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace NORDEVEX
{
    /// <summary>
    /// Keeps status indicators on their entities, counts them down and raises OnStopIndicator when
    /// one ends; the indicator entity is destroyed on the next update so listeners can still read it.
    /// </summary>
    public partial class StatusEffectSystem : SystemBase
    {
        private class Indicator
        {
            public StatusEffectCommand command;
            public float remaining;
        }

        private readonly List<Indicator> _indicators = new List<Indicator>();
        private readonly List<Entity> _toDestroy = new List<Entity>();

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
            foreach (var entity in _toDestroy)
            {
                if (EntityManager.Exists(entity))
                {
                    EntityManager.DestroyEntity(entity);
                }
            }
            _toDestroy.Clear();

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
                _toDestroy.Add(indicator.command.indicatorEntity);
                OnStopIndicator?.Invoke(indicator.command);
            }
        }

        private float3 PositionOf(Entity entity)
        {
            return EntityManager.HasComponent<Translation>(entity) ? EntityManager.GetComponentData<Translation>(entity).Value : float3.zero;
        }
    }
}
