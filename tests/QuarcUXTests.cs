/*
 * Exercises QuarcUX's engine callbacks by calling the IBootstrapperApplication methods directly:
 * Detect reports a state for every package, and Plan runs one package through planning. Each test
 * builds a new QuarcUX, whose Model loads the bundle data file from the test's base directory, so
 * that file must be present there.
 */
using Cyvator.QUARC.UX;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Linq;
using Xunit;

namespace Cyvator.QUARC.UX.Tests {
    /// <summary>
    /// Drives QuarcUX through the interface that Burn calls.
    /// </summary>
    public class QuarcUXTests
    {
        /// <summary>
        /// vcredist matches no feature, so it shows what happens to packages the Model does not
        /// know.
        /// </summary>
        private static readonly string[] packages = {
            "quarc_core", "license_server", "simulink_2012b_vxworks", "simulink_2012b_qnx",
            "simulink_2013a_vxworks", "simulink_2013a_qnx", "vcredist",
        };

        /// <summary>
        /// Reports every listed package with status 0, as Present if it is named in present and
        /// Absent otherwise, so detection checks the present ones.
        /// </summary>
        private static QuarcUX Detect(params string[] present) {
            QuarcUX application = new QuarcUX();
            foreach (string package in packages) {
                PackageState state = Array.IndexOf(present, package) >= 0 ? PackageState.Present : PackageState.Absent;
                ((IBootstrapperApplication)application).OnDetectPackageComplete(package, 0, state);
            }
            return application;
        }

        /// <summary>
        /// Starts from the engine's proposed request and returns whatever the handler leaves in the
        /// ref argument.
        /// </summary>
        private static RequestState Plan(QuarcUX application, string package, RequestState engine_request) {
            RequestState state = engine_request;
            ((IBootstrapperApplication)application).OnPlanPackageBegin(package, ref state);
            return state;
        }

        [Fact]
        public void InstallRequestsTheCheckedFeaturesAndTheirDependencies() {
            QuarcUX application = Detect();
            application.Model.PlannedAction = LaunchAction.Install;
            application.Model.FindFeature("simulink_2012b_qnx").IsChecked = true;

            Assert.Equal("QUARC Core", application.Model.FindFeature("quarc_core").Name);
            Assert.Equal(1040UL, application.Model.FindFeature("simulink_2012b").SelectedSizeWithDependencies);
            // Checking one leaf pulls in quarc_core as its dependency; license_server is turned
            // down even though the engine asked for it, and vcredist keeps Cache.
            Assert.Equal(RequestState.Present, Plan(application, "simulink_2012b_qnx", RequestState.Absent));
            Assert.Equal(RequestState.Present, Plan(application, "quarc_core", RequestState.Absent));
            Assert.Equal(RequestState.Absent, Plan(application, "license_server", RequestState.Present));
            Assert.Equal(RequestState.Cache, Plan(application, "vcredist", RequestState.Cache));
        }

        [Fact]
        public void ModifyStartsFromWhatIsInstalled() {
            // Nothing is checked by hand: only the detected packages are requested, so the absent
            // qnx leaf is refused.
            QuarcUX application = Detect("quarc_core", "simulink_2013a_vxworks");
            application.Model.PlannedAction = LaunchAction.Modify;

            Assert.Equal(PackageState.Present, application.Model.FindFeature("simulink_2013a_vxworks").State);
            Assert.Equal(RequestState.Present, Plan(application, "simulink_2013a_vxworks", RequestState.Absent));
            Assert.Equal(RequestState.Present, Plan(application, "quarc_core", RequestState.Absent));
            Assert.Equal(RequestState.Absent, Plan(application, "simulink_2013a_qnx", RequestState.Present));
        }

        [Fact]
        public void OtherActionsKeepTheEnginesRequest() {
            QuarcUX application = Detect("quarc_core");
            application.Model.PlannedAction = LaunchAction.Uninstall;

            // Under Uninstall the handler does nothing, so the engine's Absent comes back
            // unchanged.
            Assert.Equal(RequestState.Absent, Plan(application, "quarc_core", RequestState.Absent));
        }

        [Fact]
        public void PresetsLeaveOutAnApplicationNotFound() {
            Model model = new QuarcUX().Model;
            model.FindFeature("simulink_2013a").IsVisible = false;

            model.SetDefaultFeatures();
            // The entries are quarc_core, license_server, simulink_2012b and simulink_2013a; every
            // preset leaves the hidden simulink_2013a unchecked.
            Assert.Equal(new bool?[] { true, true, true, false }, Array.ConvertAll(model.Features.ToArray(), f => f.IsChecked));

            model.SetServerFeatures();
            Assert.Equal(new bool?[] { false, true, false, false }, Array.ConvertAll(model.Features.ToArray(), f => f.IsChecked));

            model.SetClientFeatures();
            Assert.Equal(new bool?[] { true, false, true, false }, Array.ConvertAll(model.Features.ToArray(), f => f.IsChecked));
        }
    }
}
