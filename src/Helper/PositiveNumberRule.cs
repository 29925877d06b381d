/*
 * Accepts an empty entry or a whole number above zero. A non-string value also passes, because as
 * string yields null. "0" gets the positive message and "2.5" the whole-number one.
 */
using System.Globalization;
using System.Windows.Controls;
using PelvoRo.ViewModel;

namespace PelvoRo.Helper
{
    class PositiveNumberRule:ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string valStr = value as string;
            if (string.IsNullOrEmpty(valStr))
                return ValidationResult.ValidResult;

            int idx;
            if (!int.TryParse(value.ToString(), out idx))
                return new ValidationResult(false, "请输入整数编号");

            if (idx <= 0)
                return new ValidationResult(false, "请输入正数");

            return ValidationResult.ValidResult;
        }
    }
}
