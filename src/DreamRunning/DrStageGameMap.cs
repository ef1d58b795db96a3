/*
 * A stage map object with an empty settings class, and StartStage and EndStage methods whose
 * bodies are empty.
 */
using System;
using UnityEngine;

namespace Zensator.DreamRunning
{
    public class DrStageGameMap : DrBaseObject
    {
        [Serializable]
        public class NSetting
        {
        }

        public NSetting Setting = new NSetting();

        public void StartStage(int stage)
        {
        }

        public void EndStage()
        {
        }
    }
}
