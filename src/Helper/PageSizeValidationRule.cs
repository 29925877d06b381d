/*
 * Accepts only text that parses as a whole number from 1 to 100.
 */
using System.Globalization;
using System.Windows.Controls;

namespace PelvoRo.Helper
{
    class PageSizeValidationRule:ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string bindingText = (string)value;
            byte pageSize;
            // Byte parsing sends negatives and anything above 255 to the last message. So "150"
            // gets the range message and "300" the other one.
            if (byte.TryParse(bindingText, out pageSize))
            {
                if (pageSize < 1 || pageSize > 100)
                    return new ValidationResult(false, "项数范围在1~100之间"); 

                return ValidationResult.ValidResult;
            }

            return new ValidationResult(false, "请输入1~100的数字"); 
        }
    }
}
