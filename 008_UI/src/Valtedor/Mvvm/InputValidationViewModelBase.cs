using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Valtedor.Mvvm
{
    /// <summary>
    /// A view model whose input properties carry validation attributes ([Required],
    /// [EmailAddress] ...). Validate checks one of them and keeps its errors for the view.
    /// </summary>
    public abstract class InputValidationViewModelBase : ViewModelBase, INotifyDataErrorInfo
    {
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public bool HasErrors => _errors.Count > 0;

        public IEnumerable GetErrors(string propertyName)
        {
            return propertyName != null && _errors.TryGetValue(propertyName, out List<string> errors) ? errors : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Checks value against the attributes of the named property; false when one fails. The
        /// failures are kept as the property's errors and, when given, added to results.
        /// </summary>
        protected bool Validate(string propertyName, object value, ICollection<ValidationResult> results = null)
        {
            List<ValidationResult> failures = new List<ValidationResult>();
            bool valid = Validator.TryValidateProperty(value, new ValidationContext(this) { MemberName = propertyName }, failures);
            if (valid)
                _errors.Remove(propertyName);
            else
                _errors[propertyName] = failures.Select(failure => failure.ErrorMessage).ToList();
            foreach (ValidationResult failure in failures)
                results?.Add(failure);
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            return valid;
        }
    }
}
