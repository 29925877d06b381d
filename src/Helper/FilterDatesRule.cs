/*
 * Checks a binding group's pending StartDate and EndDate on its first item, which must be a
 * FilterViewModel. The pair is rejected only when the start is later than the end.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using PelvoRo.ViewModel;
using System.Windows.Controls;

namespace PelvoRo.Helper
{
    class FilterDatesRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            BindingGroup bindingGroup = value as BindingGroup;
            FilterViewModel editedItem = bindingGroup.Items[0] as FilterViewModel;
            object dateStart, dateFinish;
            // A value that is unavailable or not a DateTime, such as a null date, lets the group
            // pass, and equal dates pass too.
            if (!bindingGroup.TryGetValue(editedItem, "StartDate", out dateStart)
                || !bindingGroup.TryGetValue(editedItem, "EndDate", out dateFinish))
                return ValidationResult.ValidResult;

            if (!(dateStart is DateTime) || !(dateFinish is DateTime))
                return ValidationResult.ValidResult;  
  
            DateTime date1 = (DateTime)dateStart; 
            DateTime date2 = (DateTime)dateFinish; 

          
            //起始日期不能晚于终止日期  
            if (date1 > date2)  
            {  
                return new ValidationResult(false,"起始日期不可晚于终止日期");  
            }  
  
            return ValidationResult.ValidResult;
        }
    }
}
