/*
 * Abstract base giving models an integer Id and a Name, with nested enums for codes used across
 * the models.
 */
namespace Ion.Sdk.Ddr.Models.Base
{
    public abstract class Model : BaseModel, IModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Holds the first six values of the top-level GeneralStatus enum under the same numbers.
        /// </summary>
        public enum GeneralStatusEnum
        {
            Nothing = 0,
            Pass = 1,
            Fail = 2,
            Cancel = 3,
            Abort = 4,
            Empty = 5
        }

        /// <summary>
        /// Matches the top-level AssociatedObjectType enum value for value.
        /// </summary>
        public enum AssociatedObjectTypeEnum
        {
            Unknown = 0,
            MeasurementParameter = 1,
            MeasurementResult = 2,
            MeasurementResultLimit = 3
        }

        public enum ParameterChildTypeEnum
        {
            Null = 0,
            DataBaseParameter = 1,
            WizardParameter = 2,
            MeasurementParameter = 3,
            FuseType = 4,
            Measurement = 5,
            MeasurementResultHolder = 6,
            DataBaseAttributes = 7,
        }

        public enum MeasurementInspectionTypeEnum
        {
            VisualTest = 0,
            FunctionalTest = 1
        }

        /// <summary>
        /// Same numbers as FuseValueType, but without its Current alias.
        /// </summary>
        public enum FuseValueTypeEnum
        {
            ShortCircuitCurrent = 1,
            LoopImpedance = 2,
        }
    }
}
