/*
 * Supplies a nested equality comparer for EmptyMeasurement that treats two result-limit infos as
 * equal when their result, limit and test-limit ids all match.
 */
using System;
using System.Collections.Generic;

using Microsoft.Extensions.Options;

using Ion.Validation;
using Ion.Models;

using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Impl;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici.Data;
using Ion.Tools.Models;
using Ion.Sdk.Idi.Helper;
using Ion.Sdk.Ubasic;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// The Empty Measurement using service.
    /// </summary>
    public partial class EmptyMeasurement : Measurement
    {
        #region Helperclasses

        /// <summary>
        /// Equality is decided by ids, not references, so two distinct info objects with matching
        /// ids compare equal.
        /// </summary>
        private class InfoComparer<T> : EqualityComparer<T>
        {
            public override bool Equals(T x, T y)
            {
                bool result = false;
                Type type = typeof(T);

                // If either argument is null, the result stays false, even when both are null.
                if (x != null && y != null)
                {
                    int xId;
                    int yId;

                    // The check is on the exact type argument, so only T declared as
                    // IMeasurementResultLimitInfo is compared; any other T, including a class
                    // implementing it, always yields false.
                    if (type == typeof(IMeasurementResultLimitInfo))
                    {
                        IMeasurementResultLimitInfo ix = (IMeasurementResultLimitInfo)x;
                        IMeasurementResultLimitInfo iy = (IMeasurementResultLimitInfo)y;

                        xId = ix.ResultInfo.Id;
                        yId = iy.ResultInfo.Id;
                        result = xId == yId;

                        // Ids are compared in order (result, then limit, then test-limit), and
                        // each later check runs only if the earlier ones matched; e.g. result ids
                        // 3 and 3 but limit ids 5 and 6 give false, and the test-limit ids are
                        // never read.
                        if (result)
                        {
                            xId = ix.LimitInfo.Id;
                            yId = iy.LimitInfo.Id;
                            result = xId == yId;
                        }

                        if (result)
                        {
                            xId = ix.TestLimitInfo.Id;
                            yId = iy.TestLimitInfo.Id;
                            result = xId == yId;
                        }
                    }
                }
                return result;
            }

            public override int GetHashCode(T obj)
            {
                // The hash is taken from the object's ToString text rather than from the ids used
                // in Equals.
                return obj.ToString().GetHashCode();
            }
        }

        #endregion
    }
}
