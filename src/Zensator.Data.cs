using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using FlexFramework.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Zensator
{
    /// <summary>
    /// One row of a data table.
    /// </summary>
    [Serializable]
    public class JDataInfo
    {
        /// <summary>
        /// Called for each row after the table is loaded.
        /// </summary>
        public virtual void OnDeserialized()
        {
        }
    }

    /// <summary>
    /// Holds the game's data tables. They are read from JSON of the derived manager, or imported from Excel sheets.
    /// </summary>
    [Serializable]
    public class JDataInfoManager
    {
        protected static JDataInfoManager _instance;

        public virtual void Clear()
        {
        }

        public virtual void OnLoad()
        {
        }

        public virtual void CloneDataInfos(JDataInfoManager src)
        {
        }

        public virtual void ImportExcelDatas(WorkBook workBook)
        {
        }

        /// <summary>
        /// The bytes are UTF-8 JSON of a manager of this type. [Serializable] classes are read by their fields,
        /// private ones too, and made with their constructors, so a field left out keeps its initial value.
        /// </summary>
        public void ReadAllBinaryDataInfos(byte[] bytes)
        {
            var settings = new JsonSerializerSettings { ContractResolver = new SerializableFieldsResolver() };
            var read = (JDataInfoManager)JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bytes), GetType(), settings);
            CloneDataInfos(read);
            OnLoad();
        }

        /// <summary>
        /// Reads the rows below the header row that [Table] names. Each field with [Column(i)] takes cell i:
        /// numbers, enums by name or number, and string[] split on '|'. Empty rows are skipped.
        /// </summary>
        public static List<T> LoadExcelSheet<T>(WorkBook workBook, string sheetName) where T : new()
        {
            var result = new List<T>();
            var rows = workBook[sheetName];
            if (null == rows)
            {
                JLogger.WriteError("No sheet : " + sheetName);
                return result;
            }
            var headerRow = typeof(T).GetCustomAttribute<TableAttribute>()?.HeaderRow ?? 0;
            var columns = new List<(FieldInfo field, int index)>();
            for (var type = typeof(T); null != type; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var column = field.GetCustomAttribute<ColumnAttribute>();
                    if (null != column)
                        columns.Add((field, column.Index));
                }
            }
            for (var r = headerRow + 1; r < rows.Count; r++)
            {
                var cells = rows[r];
                if (Array.TrueForAll(cells, string.IsNullOrWhiteSpace))
                    continue;
                var item = new T();
                foreach (var (field, index) in columns)
                {
                    var text = index < cells.Length ? cells[index].Trim() : "";
                    if (text.Length > 0)
                        field.SetValue(item, convert(text, field.FieldType));
                }
                result.Add(item);
            }
            return result;
        }

        /// <summary>
        /// Reads [Serializable] classes by their fields, but makes them with their constructors.
        /// </summary>
        private sealed class SerializableFieldsResolver : DefaultContractResolver
        {
            public SerializableFieldsResolver()
            {
                IgnoreSerializableAttribute = false;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                contract.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return contract;
            }
        }

        private static object convert(string text, Type type)
        {
            if (type == typeof(string))
                return text;
            if (type == typeof(string[]))
                return text.Split('|');
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
