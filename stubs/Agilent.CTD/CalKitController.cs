// Stand-in for the calibration library's cal kit manager: one shared controller keeping its error
// reporter and two options. The member names are the library's own, as the bridge calls them.
namespace Agilent.CTD.Calibration
{
    public class CalKitController
    {
        static CalKitController instance;

        ReportError reporter = new ReportError();

        bool shorthandConnectorGenders;

        bool xmlSaveOfECalKits;

        // The shared controller.
        public static CalKitController e() => instance ?? (instance = new CalKitController());

        // ErrorReporter get and set.
        public ReportError j() => reporter;

        public void d(ReportError value) => reporter = value;

        // ErrorsReportShorthandConnectorGenders get and set.
        public bool h() => shorthandConnectorGenders;

        public void e(bool value) => shorthandConnectorGenders = value;

        // AllowXMLSaveOfECalKits get and set.
        public bool k() => xmlSaveOfECalKits;

        public void d(bool value) => xmlSaveOfECalKits = value;
    }
}
