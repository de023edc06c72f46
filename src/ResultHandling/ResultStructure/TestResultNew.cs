using Cimetrix.Library.String;
using Cimetrix.Value;
using TALTALOR.Common.Logging;
using TALTALOR.RecipeManager.RecipeRepository;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TALTALOR.Common.ResultHandling
{
    public class TestResultNew
    {
        private Dictionary<string, List<ResultClass>> Result;
        private IResultInterface.DataType mEndType = IResultInterface.DataType.Thickness;
        public TestResultNew()
        {
            Result = new Dictionary<string, List<ResultClass>>();

            for (int i = 1; i < 34 ; i++)
            {
                if (Enum.IsDefined(typeof(IResultInterface.DataType), i))
                {
                    List<ResultClass> temp = new List<ResultClass>();
                    Result.Add(((IResultInterface.DataType)Enum.ToObject(typeof(IResultInterface.DataType), i)).ToString(), temp);
                }
            }
        }

        public void AddValueByDataType(IResultInterface.DataType type, object value)
        {
            if (value.GetType().Name != IResultInterface.DataTypeEnum.GetTypeName(type))
            {
                Log.WriteIfEnabled(LogCategory.ERROR, "TestResult", "Type check failed. Parameter name is" + type.ToString() + ", Value type is " +
                    value.GetType().Name + ", Parameter type is" + IResultInterface.DataTypeEnum.GetTypeName(type));
            }
            else
            {
                ResultClass temp = new ResultClass();
                Type tempType = temp.GetType();
                PropertyInfo property = tempType.GetProperty(type.ToString());
                property.SetValue(temp, value, null);

                Result[type.ToString()].Add(temp);
                if (type == mEndType)
                    ResultCompletion(Result[type.ToString()].Count);
            }
                
        }

        public List<ResultClass> GetValueByDataType(IResultInterface.DataType type)
        {
            return Result[type.ToString()];
        }

        public void SetEndTypeResultCompletion(IResultInterface.DataType type)
        {
            mEndType = type;
        }

        public void SaveTotalReportToCSV()
        {
        }
        private void ResultCompletion(int listCount)
        {
            foreach(KeyValuePair<string, List<ResultClass>> pair in Result )
            {
                while (pair.Value.Count < listCount)
                {
                    ResultClass temp = new ResultClass();
                    pair.Value.Add(temp);
                }
            }
        }
    }
}
