/*
 * Turns a fuse type description and a region into an object whose list of fuses is loaded on
 * demand from an info repository, either synchronously through an obsolete repository or
 * asynchronously. The static factories read a measurement's FuseType parameter and create one
 * FuseType for each predefined value that names a child type and matches the measurement's region.
 * The synchronous and asynchronous fuse loaders share one cached list, so whichever runs first
 * fills it.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.CommonModels;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Shared;

#endregion

namespace Ion.Sdk.Idi
{
    [System.Diagnostics.DebuggerDisplay("{Info.Name}")]
    public sealed class FuseType : Container<IFuseTypeInfo>
    {
        /// <summary>
        /// Cache shared by Fuses and GetFusesAsync; once either path sets it, both return this same
        /// list without another repository call.
        /// </summary>
        private List<Fuse> loadedFusesList;
        /// <summary>
        /// Defers GetLoadFuses until Fuses is first read.
        /// </summary>
        private readonly Lazy<List<Fuse>> fuses;

        public List<Fuse> Fuses => fuses.Value;

        internal override bool IsModifiable => false;

        public FuseType(IFuseTypeInfo info, Region region) : base(info, region)
        {
            fuses = new Lazy<List<Fuse>>(GetLoadFuses);
        }
         
        List<Fuse> GetLoadFuses() 
        {
#pragma warning disable CS0612
            return loadedFusesList ?? (loadedFusesList = DataDisplayInfos.FuseInfoList.Where(fuseInfo => fuseInfo.FuseType.Id == Info.Id).Select(fuseInfo => new Fuse(fuseInfo)).ToList());
#pragma warning restore CS0612
        }

        public async Task<List<Fuse>> GetFusesAsync()
        {
            // Unlike the synchronous path, this asks the repository only for fuses of this type id
            // instead of filtering the full list.
            return loadedFusesList ?? (loadedFusesList = (await DataDisplayInfosAsync.GetFuseInfoListByFuseTypeId(Info.Id)).Select(fuseInfo => new Fuse(fuseInfo)).ToList());
        }

        [System.Obsolete]
        static IInfoRepository DataDisplayInfos
        {
            get
            {
                return InfoRepository.Default;
            }
        }
        static IInfoRepositoryAsync DataDisplayInfosAsync
        {
            get
            {
                return InfoRepositoryAsync.Default;
            }
        }

        /// <summary>
        /// Returns an empty list when the measurement has no FuseType parameter.
        /// </summary>
        public static List<FuseType> GetAll(Measurement measurement)
        {
            List<FuseType> lstFuseType = new List<FuseType>();

            MeasurementParameter fuseTypeParameter = measurement.Parameters.Get(MeasurementParameterType.FuseType);

            if (fuseTypeParameter != null)
            {
                foreach (PredefinedValue pVal in fuseTypeParameter.PredefinedValues)
                {
                    // Skipping values without ChildId means ChildId.Value further down always has
                    // a value.
                    if (pVal.Info.ChildId == null)
                        continue;

                    if (!RegionHelper.IsInRegion(measurement.Region.RegionId, measurement.Region.ChildRegionId, pVal.Info.SimpleRegionInfoList))
                        continue;

#pragma warning disable CS0612
                    // Linear search of the full fuse type list for the child id.
                    IFuseTypeInfo fuseInfo = DataDisplayInfos.FuseTypeInfoList.FirstOrDefault(typeInfo => typeInfo.Id == pVal.Info.ChildId.Value);
#pragma warning restore CS0612

                    lstFuseType.Add(new FuseType(fuseInfo, measurement.Region));
                }
            }

            return lstFuseType;
        }

        public static async Task<List<FuseType>> GetAllAsync(Measurement measurement)
        {
            List<FuseType> lstFuseType = new List<FuseType>();

            MeasurementParameter fuseTypeParameter = measurement.Parameters.Get(MeasurementParameterType.FuseType);

            if (fuseTypeParameter != null)
            {
                foreach (PredefinedValue pVal in fuseTypeParameter.PredefinedValues)
                {
                    if (pVal.Info.ChildId == null)
                        continue;

                    if (!RegionHelper.IsInRegion(measurement.Region.RegionId, measurement.Region.ChildRegionId, pVal.Info.SimpleRegionInfoList))
                        continue;

                    // Types are fetched one at a time, each awaited before the next, so the result
                    // keeps the predefined values' order.
                    IFuseTypeInfo fuseInfo = await DataDisplayInfosAsync.GetFuseTypeInfoById(pVal.Info.ChildId.Value);

                    lstFuseType.Add(new FuseType(fuseInfo, measurement.Region));
                }
            }

            return lstFuseType;
        }
    }

    /// <summary>
    /// Carries the id that could not be found, so callers can read it from FuseTypeId.
    /// </summary>
    public class UnknownFuseTypeException : Exception
    {
        public int FuseTypeId { get; }
        public UnknownFuseTypeException(int id) : base($"Fusetype with id {id} not found in repository") { FuseTypeId = id; }
    }
}
