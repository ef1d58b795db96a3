/*
 * Loads quiz rows and groups them by stage. LoadAll creates the singleton if needed, clears it and
 * reads the binary data from a TextAsset. ImportExcelDatas fills the same dictionary from
 * worksheets. OnLoad then lets each quiz finish deserializing.
 */
using System;
using System.Collections.Generic;
using FlexFramework.Excel;
using Zensator;
using UnityEngine;

namespace Zensator.DreamRunning
{
    [Serializable]
    public class DrDataInfoManager : JDataInfoManager
    {
        /// <summary>
        /// This is null when _instance holds a manager of another type.
        /// </summary>
        public static DrDataInfoManager Instance => _instance as DrDataInfoManager;

        public static Dictionary<int, List<DrDataInfo_Quiz>> QuizDatas => Instance._quizDatas;
        public override void Clear()
        {
            base.Clear();
            this._quizDatas.Clear();
        }
        public static void LoadAll(TextAsset jsonText)
        {
            if (_instance == null)
            {
                _instance = new DrDataInfoManager();
            }
            _instance.Clear();
            _instance.ReadAllBinaryDataInfos(jsonText.bytes);
        }

        public override void ImportExcelDatas(WorkBook workBook)
        {
            Action<DrDataInfo_Quiz> loads = delegate (DrDataInfo_Quiz dr)
            {
                List<DrDataInfo_Quiz> list;
                if (!_quizDatas.TryGetValue(dr.Stage, out list))
                {
                    list = new List<DrDataInfo_Quiz>();
                    _quizDatas.Add(dr.Stage, list);
                }
                list.Add(dr);
            };
            // Reads the four sheets Grade3 to Grade6. Rows with the same Stage from different
            // sheets go into one list, in the order they were read.
            for (int i = 3; i <= 6; i++)
            {
                var quizDatas = LoadExcelSheet<DrDataInfo_Quiz>(workBook, "Grade" + i.ToString());
                quizDatas.ForEach(loads);
            }
        }

        public override void OnLoad()
        {
            foreach (var quizData in _quizDatas)
            {
                foreach (var quiz in quizData.Value)
                {
                    quiz.OnDeserialized();
                }
            }
        }

        public override void CloneDataInfos(JDataInfoManager src)
        {
            // Assigns the reference, so after this call both managers share one dictionary and one
            // manager's Clear empties it for the other.
            _quizDatas = ((DrDataInfoManager)src)._quizDatas;
        }

        private Dictionary<int, List<DrDataInfo_Quiz>> _quizDatas = new();
    }
}
