/*
 * Serializable holder for one KeyDirection value; ValueEquals matches only another
 * EnterKeyDirectionSetting with the same Key.
 */
using System;
using Spreadsheet.Utils;

namespace Spreadsheet
{
    [Serializable]
    public class EnterKeyDirectionSetting
    {
        public KeyDirection Key { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is EnterKeyDirectionSetting otherSetting &&
                   otherSetting.Key == Key;
        }
    }
}
