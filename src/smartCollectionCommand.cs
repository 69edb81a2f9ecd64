/*
 * Turns a smart collection criteria string into one SQL statement. smartCriteria parses the
 * string, and each criterion is sent by name to a where builder, which returns a whole select
 * statement, an empty string or 'error'. A 'combine' criterion sets the word used to join the
 * statements. After all criteria are read, empty parts are dropped. The parts are then joined with
 * that word, or, under exclude, each part is negated and the parts are intersected. The result is
 * set into the SQLtemplate resource. 'error' is passed through as a marker rather than thrown.
 */
using System;
using System.Collections.Specialized;

using LRDisplay.Properties;

namespace LRDisplay
{
    class smartCollectionCommand
    {
        /// <summary>
        /// A static logger named after this class; it is used only when building the SQL throws.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns 'error' when any clause failed its builder's checks, '' when no clause produced
        /// SQL, and otherwise the template with the built clauses in place of its marker.
        /// </summary>
        public string getCommandText(string fullCriteria)
        {
            string criteriaSQL = buildCriteriaSQL(fullCriteria);
            // 'error' is a marker, not SQL. It is passed on unchanged so the caller can tell a
            // failure apart from an empty result.
            if (criteriaSQL == "error")
            {
                return "error";
            }
            if (criteriaSQL.Length == 0)
            {
                /* eg criteria of no known kind produce no criteria SQL.
                 * Return empty and let the caller treat it as 0 results.
                */
                return ""; 
            }
            // Replace substitutes every occurrence of '#####', so the clause text appears wherever
            // the template holds that marker.
            return Resources.SQLtemplate.Replace("#####", criteriaSQL);
        }

        /// <summary>
        /// Reads the criteria in order and collects one SQL part for each recognised criterion,
        /// keeping the last combine word seen. It then joins the parts. The result is '' when no
        /// non-empty parts remain, 'error' when any part is 'error', and the joined select
        /// statements otherwise.
        /// </summary>
        private static string buildCriteriaSQL(string smartCriteria)
        {
            string whereString;
            // Only exceptions reach the catch below; a builder's 'error' is returned as a value,
            // not thrown.
            try
            {
                // Starting empty means an input with no usable criteria returns '', which
                // getCommandText turns into an empty result.
                whereString = "";
                // The parser is asked for nextCriterion until endOfCriteria turns true, so each
                // criterion is read once and in order.
                smartCriteria workingCriteria = new smartCriteria(smartCriteria);
                criterion workingCriterion;
                // Parts keep the order of their criteria, which is also their order in the final
                // SQL.
                System.Collections.Specialized.StringCollection smartClauseSQL = new StringCollection();
                // combine is read only after the loop, so the last combine criterion wins,
                // wherever it stands among the others.
                string combine = "";
                while (!workingCriteria.endOfCriteria)
                {
                    workingCriterion = workingCriteria.nextCriterion();
                    // Names are compared by exact, case-sensitive string equality, so 'width' and
                    // 'widthCropped' can never match each other.
                    switch (workingCriterion.criteria)
                    {
                        case "combine":
                            combine = workingCriterion.value;
                            break;
                        // A name that is not in the chain below adds nothing, so unknown criteria
                        // are skipped silently. If every criterion is skipped, the list stays
                        // empty.
                        default:
                            if (workingCriterion.criteria == "labelColor")
                            {
                                whereLabelColor stepLabelColor = new whereLabelColor();
                                // Each builder's string is added just as it is returned, including
                                // '' and 'error'; both are dealt with only after the loop.
                                smartClauseSQL.Add(stepLabelColor.buildLabelColor(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "labelText")
                            {
                                whereLabelText stepLabelText = new whereLabelText();
                                smartClauseSQL.Add(stepLabelText.buildLabelText(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "rating")
                            {
                                whereRating stepRating = new whereRating();
                                smartClauseSQL.Add(stepRating.buildRating(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "pick")
                            {
                                wherePickFlag stepPickFlag = new wherePickFlag();
                                smartClauseSQL.Add(stepPickFlag.buildPickFlag(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "filename")
                            {
                                whereFilename stepFilename = new whereFilename();
                                smartClauseSQL.Add(stepFilename.buildFilename(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "cropped")
                            {
                                whereCropped stepCropped = new whereCropped();
                                smartClauseSQL.Add(stepCropped.buildCropped(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "proxyStatus")
                            {
                                whereProxyStatus stepProxyStatus = new whereProxyStatus();
                                smartClauseSQL.Add(stepProxyStatus.buildProxyStatus(workingCriterion));
                            } 
                            else if (workingCriterion.criteria == "aspectRatio")
                            {
                                whereAspectRatio stepAspectRatio = new whereAspectRatio();
                                smartClauseSQL.Add(stepAspectRatio.buildAspectRatio(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "treatment")
                            {
                                whereTreatment stepTreatment = new whereTreatment();
                                smartClauseSQL.Add(stepTreatment.buildTreatment(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "developPreset")
                            {
                                whereDevelopPreset stepDevelopPreset = new whereDevelopPreset();
                                smartClauseSQL.Add(stepDevelopPreset.buildDevelopPreset(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "fastLoadDNG")
                            {
                                whereFastLoadDNG stepFastLoadDNG = new whereFastLoadDNG();
                                smartClauseSQL.Add(stepFastLoadDNG.buildFastLoadDNG(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "isProofCopy")
                            {
                                whereIsProof stepIsProof = new whereIsProof();
                                smartClauseSQL.Add(stepIsProof.buildIsProof(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "hasAdjustments")
                            {
                                whereHasAdjustments stepHasAdjustments = new whereHasAdjustments();
                                smartClauseSQL.Add(stepHasAdjustments.buildHasAdjustments(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "hasGPSData")
                            {
                                whereHasGPSData stepHasGPSData = new whereHasGPSData();
                                smartClauseSQL.Add(stepHasGPSData.buildHasGPSData(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "captureTime")
                            {
                                whereCaptureTime stepCaptureTime = new whereCaptureTime();
                                smartClauseSQL.Add(stepCaptureTime.buildCaptureTime(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "touchTime")
                            {
                                whereTouchTime stepTouchTime = new whereTouchTime();
                                smartClauseSQL.Add(stepTouchTime.buildTouchTime(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "fileFormat")
                            {
                                whereFileFormat stepFileFormat = new whereFileFormat();
                                smartClauseSQL.Add(stepFileFormat.buildFileFormat(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "megapixels")
                            {
                                whereMegapixels stepMegapixels = new whereMegapixels();
                                smartClauseSQL.Add(stepMegapixels.buildMegapixels(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "longEdge")
                            {
                                whereLongEdge stepLongEdge = new whereLongEdge();
                                // The long and short edge builders end with two or-ed groups and
                                // no outer parentheses. Under exclude, the not( ) added below
                                // wraps everything after the last where, so both groups are
                                // negated together.
                                smartClauseSQL.Add(stepLongEdge.buildLongEdge(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "shortEdge")
                            {
                                whereShortEdge stepShortEdge = new whereShortEdge();
                                smartClauseSQL.Add(stepShortEdge.buildShortEdge(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "widthCropped")
                            {
                                whereWidthCropped stepWidthCropped = new whereWidthCropped();
                                smartClauseSQL.Add(stepWidthCropped.buildWidthCropped(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "width")
                            {
                                whereWidth stepWidth = new whereWidth();
                                smartClauseSQL.Add(stepWidth.buildWidth(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "height")
                            {
                                whereHeight stepHeight = new whereHeight();
                                smartClauseSQL.Add(stepHeight.buildHeight(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "camera")
                            {
                                whereCamera stepCamera = new whereCamera();
                                smartClauseSQL.Add(stepCamera.buildCamera(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "cameraSN")
                            {
                                whereCameraSN stepCameraSN = new whereCameraSN();
                                smartClauseSQL.Add(stepCameraSN.buildCameraSN(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "lens")
                            {
                                whereLens stepLens = new whereLens();
                                smartClauseSQL.Add(stepLens.buildLens(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "focalLength")
                            {
                                whereFocalLength stepFocalLength = new whereFocalLength();
                                smartClauseSQL.Add(stepFocalLength.buildFocalLength(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "isoSpeedRating")
                            {
                                whereisoSpeedRating stepisoSpeedRating = new whereisoSpeedRating();
                                // The ISO builder left-joins the EXIF table, so images without
                                // EXIF data have a null ISO value. They match neither the clause
                                // nor its negation.
                                smartClauseSQL.Add(stepisoSpeedRating.buildIsoSpeedRating(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "flashFired")
                            {
                                whereFlashFired stepFlashFired = new whereFlashFired();
                                smartClauseSQL.Add(stepFlashFired.buildFlashFired(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "aperture")
                            {
                                whereAperture stepAperture = new whereAperture();
                                smartClauseSQL.Add(stepAperture.buildAperture(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "shutterSpeed")
                            {
                                whereShutterSpeed stepShutterSpeed = new whereShutterSpeed();
                                smartClauseSQL.Add(stepShutterSpeed.buildShutterSpeed(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "bitDepth")
                            {
                                whereBitDepth stepBitDepth = new whereBitDepth();
                                // Bit depth, ISO and edge builders return 'error' when the
                                // operator or a number fails their checks; this turns the whole
                                // command into 'error'.
                                smartClauseSQL.Add(stepBitDepth.buildBitDepth(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "colorMode")
                            {
                                whereColorMode stepColorMode = new whereColorMode();
                                smartClauseSQL.Add(stepColorMode.buildColorMode(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "folder")
                            {
                                WhereSourceFolder stepSourceFolder = new WhereSourceFolder();
                                smartClauseSQL.Add(stepSourceFolder.buildSourceFolder(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "copyname")
                            {
                                whereCopyname stepCopyname = new whereCopyname();
                                smartClauseSQL.Add(stepCopyname.buildCopyname(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "creator")
                            {
                                whereCreator stepCreator = new whereCreator();
                                smartClauseSQL.Add(stepCreator.buildCreator(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "copyrightState")
                            {
                                whereCopyrightState stepCopyrightState = new whereCopyrightState();
                                smartClauseSQL.Add(stepCopyrightState.buildCopyrightState(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "title")
                            {
                                whereTitle stepTitle = new whereTitle();
                                smartClauseSQL.Add(stepTitle.buildTitle(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "caption")
                            {
                                whereCaption stepCaption = new whereCaption();
                                smartClauseSQL.Add(stepCaption.buildCaption(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "jobIdentifier")
                            {
                                whereJobIdentifier stepJobIdentifier = new whereJobIdentifier();
                                smartClauseSQL.Add(stepJobIdentifier.buildJobIdentifier(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "keywords")
                            {
                                whereKeywords stepKeywords = new whereKeywords();
                                smartClauseSQL.Add(stepKeywords.buildKeywords(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "location")
                            {
                                whereLocation stepLocation = new whereLocation();
                                smartClauseSQL.Add(stepLocation.buildLocation(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "city")
                            {
                                whereCity stepCity = new whereCity();
                                smartClauseSQL.Add(stepCity.buildCity(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "state")
                            {
                                whereState stepState = new whereState();
                                smartClauseSQL.Add(stepState.buildState(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "metadataStatus")
                            {
                                whereMetadataStatus stepMetadataStatus = new whereMetadataStatus();
                                // whereMetadataStatus ends several statuses with 'where 0', which
                                // selects no image. Under exclude, that becomes not(0), which
                                // selects every joined image.
                                smartClauseSQL.Add(stepMetadataStatus.buildMetadataStatus(workingCriterion));
                            }
                            else if (workingCriterion.criteria == "country")
                            {
                                whereCountry stepCountry = new whereCountry();
                                smartClauseSQL.Add(stepCountry.buildCountry(workingCriterion));
                            }
                            break;
                    }
                }
                // A criterion that gives no SQL is left out, so no combine keyword is written
                // beside it.
                while (smartClauseSQL.Contains(""))
                {
                    // Remove deletes only the first matching entry, so the loop repeats until no
                    // empty string is left.
                    smartClauseSQL.Remove("");
                }
                // Counts the parts not yet written; the part written when the count is 1 is the
                // last one and gets no joining word.
                int stepCount = smartClauseSQL.Count;
                foreach (string workingSQLPart in smartClauseSQL)
                {
                    // One failing part makes the whole result 'error' and stops the loop, throwing
                    // away anything built so far.
                    if (workingSQLPart == "error")
                    {
                        whereString = "error";
                        break;
                    }
                    if (stepCount == 1)
                    {
                        // With a single part under exclude, that part is negated and written with
                        // no joiner.
                        if (combine == "exclude")
                        {
                            if (workingSQLPart.LastIndexOf("where", System.StringComparison.CurrentCulture) > -1)
                            {
                                // The +6 skips the five letters of 'where' and the space after
                                // them. Example: '... ai where bitDepth >= 8' becomes '... ai
                                // where not(bitDepth >= 8)'. LastIndexOf picks the last where, so
                                // the select list, the from clause and the joins before it stay
                                // outside the negation.
                                string negatedSQLPart = workingSQLPart.Substring(0, workingSQLPart.LastIndexOf("where", System.StringComparison.CurrentCulture) + 6) + "not(" + workingSQLPart.Substring(workingSQLPart.LastIndexOf("where", System.StringComparison.CurrentCulture) + 6) + ")";
                                whereString = whereString + negatedSQLPart;
                            }
                            else
                            {
                                // A part with no 'where' cannot be negated this way, so it is
                                // added as it stands.
                                whereString = whereString + workingSQLPart;
                            }
                        }
                        else
                        {
                            whereString = whereString + workingSQLPart;
                        }
                    }
                    else
                    {
                        if (combine == "exclude")
                        {
                            if (workingSQLPart.LastIndexOf("where", System.StringComparison.CurrentCulture) > -1)
                            {
                                string negatedSQLPart = workingSQLPart.Substring(0, workingSQLPart.LastIndexOf("where", System.StringComparison.CurrentCulture) + 6) + "not(" + workingSQLPart.Substring(workingSQLPart.LastIndexOf("where", System.StringComparison.CurrentCulture) + 6) + ")";
                                // Under exclude, the negated parts are joined with intersect. Each
                                // part selects the same nine image columns, so the result holds
                                // only the images that fail every clause.
                                whereString = whereString + negatedSQLPart + " intersect ";
                            }
                            else
                            {
                                whereString = whereString + workingSQLPart + " intersect ";
                            }

                        }
                        else
                        {
                            // Otherwise the stored combine word is placed between two whole select
                            // statements, so it acts as the compound operator joining them.
                            whereString = whereString + workingSQLPart + " " + combine + " ";
                        }
                        // Example: parts A, B and C with combine intersect. stepCount runs 3, 2
                        // and then 1, giving 'A intersect B intersect C'.
                        stepCount = stepCount - 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the raw criteria text together with the exception so a failing input can be
                // reproduced; throw; then rethrows the same exception with its stack trace.
                log.Error("Exception occurred while building the SQL for a Smart Collection with criteria - " + smartCriteria, ex);
                throw;
            }
            return whereString;
        }
    }
}
