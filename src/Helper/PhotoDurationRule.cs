/*
 * Requires at least 2 seconds, so 2 passes and 1.5 fails; the value is read through ToString, so
 * null throws.
 */
using System.Globalization;
using PelvoRo.ViewModel;
using System.Windows.Controls;

namespace PelvoRo.Helper
{
    class PhotoDurationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            float flt;
            if (!float.TryParse(value.ToString(), out flt))
                return new ValidationResult(false, "请输入合法数字");

            if (flt < 2)
                return new ValidationResult(false, "每张照片时长不得短于2秒");

            return ValidationResult.ValidResult;
        }
    }
}
