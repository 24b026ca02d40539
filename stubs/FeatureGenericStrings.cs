// Stand-in for the host framework's shared texts (namespace FeatureGenerics): the eight texts
// that the plug-ins use, in plain English.
namespace FeatureGenerics
{
    public static class FeatureGenericStrings
    {
        public const string Validator_ViewModelIsNull = "The view model is null.";
        public const string Validator_ViewModelTypeIncorrect = "The view model of feature {0} is of an incorrect type.";
        public const string Validator_IncorrectModelProvided = "An incorrect model was provided; expected {0}.";
        public const string ViewModel_Hours = "h";
        public const string ViewModel_Percentage = "%";
        public const string Script_FeatureValueNotWithinRange = "{0} is not within the range {1}.";
        public const string DataHandler_Error_FeatureDataIsInvalid = "The data of feature {0} is invalid and cannot be saved.";
        public const string DataHandler_Error_WhileLoadingFeatureValues = "An error occurred while loading the values of feature {0}.";
    }
}
