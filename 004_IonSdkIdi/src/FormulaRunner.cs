/*
 * Runs formula scripts for a measurement and its parameters, using interpreters built on one
 * shared BasicInterlayer over the measurement's scripted objects. Each public entry point wraps
 * its work in runCommand. It runs the measurement-level formulas first, then the formulas of one
 * parameter or of every parameter in turn. Interpreters are cached by formula id, so each script
 * is loaded once and its interpreter is reused on later runs. The sync and async paths follow the
 * same steps.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ubasic;

namespace Ion.Sdk.Idi
{
    internal sealed class FormulaRunner
    {
        private readonly Measurement measurement;
        private readonly BasicInterlayer basicInterlayer;
        private readonly ScriptedObject.Index scriptedObjects;
        public ScriptedObject.Index ScriptedObjects => scriptedObjects;

        /// <summary>
        /// Keyed only by formula id. If two formulas share an id, say 7, the script first seen for
        /// 7 is loaded, and later formulas with id 7 reuse that interpreter, so their own scripts
        /// never run.
        /// </summary>
        private readonly Dictionary<int, Interpreter> interpretersByFormulaId = new Dictionary<int, Interpreter>();
        private readonly Ion.Sdk.Framework.ConcurrentCommand runCommand = new Ion.Sdk.Framework.ConcurrentCommand();
        
        public FormulaRunner(Measurement measurement)
        {
            // The index must exist before the interlayer, which is built on it; every interpreter
            // then shares this one interlayer.
            this.scriptedObjects = new ScriptedObject.Index(measurement);
            this.basicInterlayer = new BasicInterlayer(this.scriptedObjects);
            this.measurement = measurement;
        }

        public void Run(MeasurementParameter parameter)
        {
            runCommand.Execute(() =>
            {
                // Measurement formulas run before parameter formulas. The Any check skips the
                // measurement pass when the list is empty.
                if (measurement.Info.FormulaInfoList.Any())
                {
                    RunMeasurementFormulas();
                }
                RunParameterFormulas(parameter);
            });
        }

        public Task RunAsync(MeasurementParameter parameter)
        {
            return runCommand.ExecuteAsync(async () =>
            {
                if ((await measurement.Info.GetFormulaInfoListAsync()).Any())
                {
                    await RunMeasurementFormulasAsync();
                }
                await RunParameterFormulasAsync(parameter);
            });
        }

        public void Run()
        {
            runCommand.Execute(() =>
            {
                if (measurement.Info.FormulaInfoList.Any())
                {
                    RunMeasurementFormulas();
                }
                // Parameters are processed one after another, in the order measurement.Parameters
                // yields them.
                foreach (var parameter in measurement.Parameters)
                {
                    RunParameterFormulas(parameter);
                }
            });
        }

        public Task RunAsync()
        {
            return runCommand.ExecuteAsync(async () =>
            {
                if ((await measurement.Info.GetFormulaInfoListAsync()).Any())
                {
                    await RunMeasurementFormulasAsync();
                }
                foreach (var parameter in measurement.Parameters)
                {
                    await RunParameterFormulasAsync(parameter);
                }
            });
        }

        private void RunMeasurementFormulas()
        {
            foreach (var formulaInfo in measurement.Info.FormulaInfoList)
            {
                GetOrCreate(formulaInfo).Run();
            }
        }

        private async Task RunMeasurementFormulasAsync()
        {
            foreach (var formulaInfo in await measurement.Info.GetFormulaInfoListAsync())
            {
                await GetOrCreate(formulaInfo).RunAsync();
            }
        }

        private void RunParameterFormulas(MeasurementParameter parameter)
        {
            // A null parameter, or one without Info, is skipped without error, so Run(null) still
            // runs the measurement formulas.
            if (parameter?.Info == null)
            {
                return;
            }
            foreach (var info in parameter.Info.FormulaInfoList)
            {
                GetOrCreate(info).Run();
            }
        }

        private async Task RunParameterFormulasAsync(MeasurementParameter parameter)
        {
            if (parameter?.Info == null)
            {
                return;
            }
            foreach (var info in await parameter.Info.GetFormulaInfoListAsync())
            {
                await GetOrCreate(info).RunAsync();
            }
        }

        private Interpreter GetOrCreate(IFormulaInfo formulaInfo)
        {
            if (interpretersByFormulaId.TryGetValue(formulaInfo.Id, out var existing))
            {
                return existing;
            }
            // DebugMode is copied only when the interpreter is created, so changing the static
            // property later leaves cached interpreters with their old setting.
            var interpreter = new Interpreter(basicInterlayer) { DebugMode = FormulaRunner.DebugMode };
            interpreter.Load(formulaInfo.Script);
            interpretersByFormulaId[formulaInfo.Id] = interpreter;
            return interpreter;
        }

        public static bool DebugMode { get; set; }
    }
}
