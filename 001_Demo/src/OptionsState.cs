/*
 * Holds one set of PDF conversion options as plain public fields with default values, with integer
 * constants naming the unit and compliance choices. CopyFrom clones one set into another through
 * reflection.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Reflection;

namespace Demo
{
    public class OptionsState
    {
        /// <summary>
        /// Unit codes for the paperSizeUnit, marginUnit, borderSpaceUnit and distanceFromEdgeUnit
        /// fields; UNIT_NONE is -1 and is the default for all four.
        /// </summary>
        public const int UNIT_NONE = -1;
        public const int UNIT_IN = 0;
        public const int UNIT_CM = 1;
        public const int UNIT_PT = 2;

        /// <summary>
        /// Compliance codes stored in complianceLevel, which defaults to CMPL_NONE (0).
        /// </summary>
        public const int CMPL_NONE = 0;
        public const int CMPL_PDFA1B = 1;
        public const int CMPL_PDFA1 = 2;
        public const int CMPL_PDFA2B = 3;
        public const int CMPL_PDFUA = 4;
        public const int CMPL_PDFA3 = 5;

        /// <summary>
        /// String fields start non-null (empty or a fixed text), so reading them on a fresh state
        /// does not yield null.
        /// </summary>
        public String title = "";
        public Boolean paperSizeCustom = false;
        public int paperSizeUnit = UNIT_NONE;
        public double paperSizeWidth = 12240;
        public double paperSizeHeight = 15840;
        public Boolean paperOrientIsPortrait = true;

        public Boolean setMargins = false;
        public int marginUnit = UNIT_NONE;
        public double marginLeft = 0;
        public double marginRight = 0;
        public double marginTop = 0;
        public double marginBottom = 0;
        public Boolean expandWidth = false;

        public Boolean omitLastEmptyPage = true;

        public Boolean hasBorder = false;
        public int borderType = 1; // double
        public int borderWidth = 30;
        public int borderSpaceUnit = UNIT_NONE;
        public int borderSpace = 720;
        public Color borderColor = Color.Red;

        public Boolean shrinkImagesToFit = false;
        public Boolean exactTextPlacement = true;
        public Boolean convertComboBox = true;

        public Boolean printPageNumbers = false;
        public String beforeText = "[";
        public String midText = "of";
        public String afterText = "]";
        public int distanceFromEdgeUnit = UNIT_NONE;
        public int distanceFromEdge = 360;
        public int verticalAlignment = 2;
        public int horizontalAlignment = 4;

        public Boolean hasOwnerPassword = false;
        public String ownerPassword = "";
        public Boolean hasUserPassword = false;
        public String userPassword = "";
        public Boolean usesEncryptionAES128 = false;
        public Boolean permPrint = false;
        public Boolean permCopy = false;
        public Boolean permModify = false;

        public Boolean useOrigJpg = false;
        public int pictQuality = 3;
        public Boolean emfAsBmp = false;

        public Boolean compressText = true;

        public Boolean inWebServer = false;
        public Boolean doCaching = false;
        public Boolean isolateUnicode = false;

        public Boolean hideTracking = false;
        public Boolean noTocUpdate = false;
        public Boolean clearBackground = true;
        public Boolean hideComments = false;

        public Boolean embedFonts = true;

        // oddball pdf options, no pince equivelant
        public Boolean legacySectionProperties = false;
        public Boolean taggedPdf = false;
        public int complianceLevel = CMPL_NONE;

        // File embed in PDF stuff
        public ArrayList embedFiles = new ArrayList();

        // Options carried from pince!
        public Boolean noScaling = false;
        /// <summary>
        /// duplexShort and duplexLong are separate flags, and nothing in this class stops both
        /// being true.
        /// </summary>
        public Boolean duplexShort = false;
        public Boolean duplexLong = false;

        /// <summary>
        /// Copies every field of From into this state.
        /// </summary>
        public void CopyFrom(OptionsState From)
        {
            // Reflection walks only public instance fields, so the consts, being static, are
            // skipped, and any new public field is copied with no change here. From must not be
            // null, since GetValue on a null target throws. The copy is shallow: embedFiles ends
            // up referring to the same ArrayList in both states, so adding to one adds to the
            // other, while Color, strings and numbers behave as independent values.
            foreach (FieldInfo Field in typeof(OptionsState).GetFields(BindingFlags.Instance | BindingFlags.Public))
                Field.SetValue(this, Field.GetValue(From));
        }
    }
}
