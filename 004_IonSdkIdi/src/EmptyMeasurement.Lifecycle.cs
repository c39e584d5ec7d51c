/*
 * Creates and maintains an empty measurement loop. Create checks the region, constructs the
 * object, then Initialize fills the members, builds fuse configurators and resets everything to
 * defaults. A shared member-value-changed command is switched off during bulk resets and switched
 * back on afterwards. It then drives one pass that reconfigures fuses, reruns formulas and
 * recomputes status. The loop's status is derived from its available results, and any status other
 * than Have_Not_Init stamps the entry-date parameter. Most async variants just run the synchronous
 * method inside Task.Factory.StartNew.
 */
using Ion.Sdk.Ddr;
using Ion.Sdk.Ddr.Models.MeasurementModels;
using Ion.Sdk.Framework;
using Ion.Sdk.Idi;
using Ion.Sdk.Shared;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Ion.Sdk.Idi
{
    public partial class EmptyMeasurement : Measurement, IRegionErrorInfo, IStatusObject, IValueObserver, ScriptedObject.IIndexProvider
    {
        /// <summary>
        /// Starts disabled. Initialize enables it only when configuring a new measurement, and the
        /// reset methods disable it temporarily and then restore whatever state it had.
        /// </summary>
        private readonly ConcurrentCommand memberValueChangedCommand = new ConcurrentCommand()
        {
            Enabled = false
        };

        private EmptyMeasurement(IMeasurementInfo info, Region region) : base(info, region)
        {
            // 量測迴路不能為空
            if (this.Info == null)
            {
                throw new UnknownMeasurementException(info.Id);
            }

            if (this.Info.IsObsolete)
            {
                throw new ObsoleteObjectException(string.Format(sm(60159), info.Id));
            }

            // A mismatch is only recorded here, not thrown, and is exposed through
            // IRegionErrorInfo.ErrorRegionMismatched; Create performs its own region check and
            // throws before reaching this constructor.
            if (!RegionHelper.IsInRegion(region.RegionId, region.ChildRegionId, this.Info.SimpleRegionInfoList))
            {
                // 區域不匹配
                this.errorRegionMismatched = true;
            }

            this.Guid = SdkGuid.Create(sm(58813));
            // The runner receives this instance, and its ScriptedObjects index is what
            // IIndexProvider.GetIndex returns.
            this.formulaRunner = new FormulaRunner(this);
        }

        /// <summary>
        /// 如果結果中有 Instrument.Status.Fail ，量測迴路的Status 會等於 Instrument.Status.Fail
        /// 如果結果中有 Instrument.Status.Error，量測迴路的Status 會等於 Instrument.Status.Error
        /// 如果結果中全部 Instrument.Status.Not_Run，量測迴路的Status 會等於 Instrument.Status.Not_Run
        /// 只有全部的Status結果是 Not_Run 才會被當成是 Not_Run，其他狀態為 Not_run的結果，仍然會把Status被當成 NON_Run 來計算量測迴路 Status
        /// 全部都是 Done & able 的狀態 ，才會是 Instrument.Status.Done
        /// 以上規則依優先權排序
        /// </summary>
        private GeneralStatus StatusOfResults()
        {
            // Have_Not_Init survives only when there are no available results or none of them is
            // Not_Run, Err or Done. Not_Run sticks once seen, Err outranks Done, and other
            // statuses change nothing. For example, Done, Err, Done gives Err, because the second
            // Done cannot replace Err, while Done, Not_Run, Err gives Not_Run.
            var status = GeneralStatus.Have_Not_Init;
            foreach (var result in this.results.Where(r => { return r.IsAvailable; }))
            {
                if (result.Status == GeneralStatus.Not_Run)
                {
                    status = GeneralStatus.Not_Run;
                    continue;
                }

                if (result.Status == GeneralStatus.Err && status != GeneralStatus.Not_Run)
                {
                    status = GeneralStatus.Err;
                }
                else if (result.Status == GeneralStatus.Done && status != GeneralStatus.Not_Run && status != GeneralStatus.Err)
                {
                    status = GeneralStatus.Done;
                }
            }

            return status;
        }

        internal void ReCalculateStatus()
        {
            var status = this.StatusOfResults();
            // SetStatus is skipped when nothing changed, so neither the entry date nor the
            // property-change notification is touched.
            if (status != this.status)
            {
                this.SetStatus(status);
            }
        }

        internal async Task ReCalculateStatusAsync()
        {
            var status = this.StatusOfResults();
            if (status != this.status)
            {
                await this.SetStatusAsync(status);
            }
        }

        protected override void AfterLoadFrom()
        {
            // The returned task is not awaited, so loading completes before the formulas finish.
            this.formulaRunner.RunAsync();
        }

        ScriptedObject.Index ScriptedObject.IIndexProvider.GetIndex()
        {
            return this.formulaRunner.ScriptedObjects;
        }

        public void SetFuse(FuseBase fuse)
        {
            if (fuse != null)
            {
                fuse.ApplyTo(this);
            }
        }

        public async Task SetFuseAsync(FuseBase fuse)
        {
            if (fuse != null)
            {
                await fuse.ApplyToAsync(this);
            }
        }

        public void SetConfigurator(IEmptyConfigurator emptyConfigurator)
        {
            // A null argument, or one that does not implement IObjectInitializer<Configurator>,
            // clears the configurator.
            IObjectInitializer<Configurator> d = emptyConfigurator as IObjectInitializer<Configurator>;

            if (d != null)
            {
                this.configurator = d.ToObject();
            }
            else
            {
                this.configurator = null;
            }
        }

        /// <summary>
        /// 請改用Task ，細節參考<see cref="SetConfigurator(IEmptyConfigurator)"/>
        /// </summary>
        /// <param name="emptyConfigurator"></param>
        /// <returns></returns>
        public async Task SetConfiguratorAsync(IEmptyConfigurator emptyConfigurator)
        {
            await Task.Factory.StartNew(() => SetConfigurator(emptyConfigurator));
        }

        public override void ResetToDefault()
        {
            // The previous state is saved so each member reset does not trigger its own reaction;
            // finally restores it even if a reset throws.
            bool enabled = this.memberValueChangedCommand.Enabled;
            this.memberValueChangedCommand.Enabled = false;
            try
            {
                this.results.ForEach(r => r.ResetToDefaultValue());
                this.parameters.ForEach(p => p.ResetToDefaultValue());
                this.limits.ForEach(l => l.ResetToDefaultValue());
                // The status is recomputed from the freshly reset results while reactions are
                // still disabled.
                this.ReCalculateStatus();
            }
            finally
            {
                this.memberValueChangedCommand.Enabled = enabled;
            }

            // After the state is restored, a single pass reapplies both fuse configurators, reruns
            // the formulas and recomputes the status, since formulas may change results.
            this.memberValueChangedCommand.Execute(() =>
            {
                this.parameterFuseConfigurator.Configure();
                this.limitFuseConfigurator.Configure();
                this.formulaRunner.Run();
                this.ReCalculateStatus();
            });
        }

        /// <summary>
        /// 請改用Task ，細節參考<see cref="ResetToDefault"/>
        /// </summary>
        /// <returns></returns>
        public async override Task ResetToDefaultAsync()
        {
            await Task.Factory.StartNew(() => ResetToDefault());
        }

        public void ResetResults()
        {
            bool enabled = this.memberValueChangedCommand.Enabled;
            this.memberValueChangedCommand.Enabled = false;
            try
            {
                foreach (var result in this.results)
                {
                    result.ResetToDefaultValue();
                    // Each result's status is forced back to Have_Not_Init so that StatusOfResults
                    // would also return Have_Not_Init.
                    result.Status = GeneralStatus.Have_Not_Init;
                }

                // Have_Not_Init leaves the entry date unchanged. Unlike ResetToDefault, no formula
                // run or fuse pass follows.
                this.SetStatus(GeneralStatus.Have_Not_Init);
                this.instruments.Clear();
            }
            finally
            {
                this.memberValueChangedCommand.Enabled = enabled;
            }
        }

        /// <summary>
        /// 請改用Task ，細節參考<see cref="ResetResults"/>
        /// </summary>
        /// <returns></returns>
        public async Task ResetResultsAsync()
        {
            await Task.Factory.StartNew(() => ResetResults());
        }

        public override bool IsValid => true;

        internal void SetStatus(GeneralStatus value)
        {
            // Any real status records when it was reached by writing the current local time,
            // formatted, into the EntryDate parameter if that parameter exists.
            if (value != GeneralStatus.Have_Not_Init)
            {
                var _DateTime = this.Parameters.Get(CoreParam.EntryDate);

                if (_DateTime != null)
                {
                    _DateTime.Value = new CustomValue(DateTime.Now.ToString(sm(58209)));
                }
            }

            this.status = value;
            this.OnPropertyChanged(sm(60118));
        }

        internal Task SetStatusAsync(GeneralStatus value)
        {
            // Routed through the explicit interface implementation, which runs SetStatus on a
            // StartNew task.
            return (this as IStatusObject).SetStatusAsync(value);
        }

        internal void Set(Instrument instrument)
        {
            // At most one instrument is kept; setting a new one replaces the previous one.
            this.instruments.Clear();
            this.instruments.Add(instrument);
        }

        bool IRegionErrorInfo.ErrorRegionMismatched
        {
            get { return this.errorRegionMismatched; }
        }

        [Obsolete("Use DataDisplayInfosAsync()")]
        private static IInfoRepository DataDisplayInfos => InfoRepository.Default;

        private static IInfoRepositoryAsync DataDisplayInfosAsync => InfoRepositoryAsync.Default;

        /// <param name="info">使用在量測迴路的哪一個量測項目</param>
        /// <param name="region">選擇的region</param>
        /// <returns></returns>
        public static EmptyMeasurement Create(IMeasurementInfo info, Region region)
        {
            // Create rejects a region outside the info's region list, so constructors reached
            // through it normally see no mismatch.
            if (!RegionHelper.IsInRegion(region.RegionId, region.ChildRegionId, info.SimpleRegionInfoList))
            {
                throw new RegionMismatchException(string.Format(sm(57973), info.Id, region.RegionId, region.ChildRegionId));
            }

            var measurement = new EmptyMeasurement(info, region);
            measurement.Initialize(true);
            return measurement;
        }

        /// <summary>
        /// 起始方式會建立空的量測迴路，詳細請參考<see cref="Create(IMeasurementInfo, Region)"/>
        /// </summary>
        /// <param name="info"></param>
        /// <param name="region"></param>
        /// <returns></returns>
        public static async Task<EmptyMeasurement> CreateAsync(IMeasurementInfo info, Region region)
        {
            return await Task.Factory.StartNew(() => Create(info, region));
        }

        /// <summary>
        /// 起始方式會建立空的量測迴路，詳細請參考<see cref="Create(IMeasurementInfo, Region)"/>
        /// </summary>
        /// <param name="measurementId"></param>
        /// <param name="region"></param>
        /// <returns></returns>
        public static EmptyMeasurement Create(int measurementId, Region region)
        {
            // Uses the obsolete synchronous repository; First throws InvalidOperationException
            // when no info has this id.
            return Create(DataDisplayInfos.MeasurementInfoList.First(m => m.Id == measurementId), region);
        }

        private void Initialize(bool configureAsNewMeasurement = true)
        {
            this.FillMembers();
            // Only parameters and limits whose value data type id is 9 are handed to the fuse
            // configurators, and both configurators also receive the full parameter list.
            this.parameterFuseConfigurator = new FuseConfigurator<IParameterInfo>(this.parameters, this.parameters.Where(p => p.Info.ValueDataType.Id == 9));
            this.limitFuseConfigurator = new FuseConfigurator<IMeasurementResultLimitInfo>(this.parameters, this.limits.Where(l => l.Info.ValueDataType.Id == 9));

            // At this point the command is still disabled from its field initializer, so the
            // reaction pass inside ResetToDefault depends on the command's behaviour while
            // disabled.
            this.ResetToDefault();

            // A new measurement enables reactions and runs the full pass, including
            // child-parameter visibility. Otherwise only the formulas run and the command stays
            // disabled.
            if (configureAsNewMeasurement)
            {
                this.memberValueChangedCommand.Enabled = true;
                this.memberValueChangedCommand.Execute(() =>
                {
                    this.parameterFuseConfigurator.Configure();
                    this.limitFuseConfigurator.Configure();
                    this.formulaRunner.Run();
                    this.SetChildParametersVisibility();
                    this.ReCalculateStatus();
                });
            }
            else
            {
                this.formulaRunner.Run();
            }
        }

        /// <param name="configureAsNewMeasurement"></param>
        /// <returns></returns>
        private async Task InitializeAsync(bool configureAsNewMeasurement = true)
        {
            // Runs the synchronous Initialize on a StartNew task; any exception surfaces when the
            // task is awaited.
            await Task.Factory.StartNew(() => Initialize(configureAsNewMeasurement));
        }

        #region Interface implementation

        GeneralStatus IStatusObject.Status
        {
            // The getter reads the Status property, while the setter goes through SetStatus so
            // that the entry-date stamp and the change notification happen.
            get => this.Status;
            set => this.SetStatus(value);
        }

        async Task IStatusObject.SetStatusAsync(GeneralStatus value)
        {
            await Task.Factory.StartNew(() => this.SetStatus(value));
        }
        #endregion
    }
}
