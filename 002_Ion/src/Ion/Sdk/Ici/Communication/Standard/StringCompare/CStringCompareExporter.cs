/*
 * Serialises an IciProject's structure-object tree into line-based text for string comparison.
 * Export walks the tree depth first, writing each object before its children. For each object it
 * builds a TxtExpBaseObject holding its valued parameters and its single-test measurements, with
 * results, sub-results and matched limits. HandleLimit and IsSubResult consult
 * DataDisplayInfos.MeasurementInfoList to decide which limits belong to a result and which list
 * the result goes in. The TxtExp classes render each item as one line prefixed with its owners'
 * text. The guid flag decides whether GUIDs are written or left empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ion.Sdk.Ici.Data.Common;
using Ion.Sdk.Ici.Data.Measurements;
using Ion.Sdk.Ici.Data.Projects;
using Ion.Sdk.Ici.Data.StructureObjects;
using Ion.Sdk.Ici.Data.Tests;
using Ion.Sdk.Ddr;

namespace Ion.Sdk.Ici.Communication.Standard.StringCompare
{
    static class CStringCompareExporter
    {
        /// <summary>
        /// Throws ArgumentNullException for a null project, and returns an empty builder when there
        /// are no structure objects. The StringBuilder itself is returned, not a string.
        /// </summary>
        public static StringBuilder Export(IciProject ip, bool guid = false)
        {
            if (ip == null) throw new ArgumentNullException(nameof(ip));
            StringBuilder sb = new StringBuilder();
            ItterateChilds(ip.StructureObjects, null, sb, guid);
            return sb;
        }

        /// <summary>
        /// Objects are written in list order, each followed at once by its subtree. parrent is null
        /// for top-level objects, so they get no Parent line.
        /// </summary>
        private static void ItterateChilds(List<IciStructureObject> objects, IciStructureObject parrent, StringBuilder builder, bool guid)
        {
            foreach (var o in objects)
            {
                // Without guid, the object's GuId is empty, but the parent's falls back to the id
                // text. That keeps the parent GuId non-empty, so its .Parent line is still
                // written.
                var bo = new TxtExpBaseObject(o.StructureObjectId, guid ? o.Guid : string.Empty);
                if (parrent != null) bo.Parent = new TxtExpBaseObject(parrent.StructureObjectId, guid ? parrent.Guid : parrent.StructureObjectId.ToString());
                // Only parameters that are IciBaseParameterWithGeneralValue with a non-null Value
                // are exported, sorted by ParameterId so the line order does not follow list
                // order.
                foreach (var p in o.Parameters.OrderBy(x => x.ParameterId))
                    if ((p as IciBaseParameterWithGeneralValue)?.Value != null)
                    {
                        var pi = new TxtExpIdVals(p.ParameterId);
                        pi.Values.Add((p as IciBaseParameterWithGeneralValue).Value);
                        bo.Parameters.Add(pi);
                    }

                var compTests = new List<IciSingleTest>();
                foreach (var t in o.Tests)
                {
                    // This is an exact type comparison, so tests whose runtime type derives from
                    // IciSingleTest are skipped too.
                    if (t.GetType() == typeof (IciSingleTest))
                    {
                        compTests.Add((IciSingleTest)t);
                    }
                }
                // Sorting measurements by MeasurementId, results by ResultId and parameters by
                // ParameterId gives a stable line order.
                foreach (var t in compTests.OrderBy(x => x.Measurement.MeasurementId))
                {
                    var tx = new TxtExpMeasurement(t.Measurement.MeasurementId, guid ? t.Guid : string.Empty) { MeasurementStatus = (int)t.Status };
                    foreach (var r in t.Measurement.Results.OrderBy(x => x.ResultId))
                    {
                        var txl = new TxtExpResultWithLimits();
                        txl.Result = new TxtExpIdVals(r.ResultId);
                        txl.Result.Values.Add(r.Value);
                        // HandleLimit fills txl.Limits. IsSubResult then picks the list, which
                        // decides whether the result renders as .MR or .SMR.
                        HandleLimit(r, t, txl);
                        if (IsSubResult(r, t))
                        {
                            tx.SubResultsWLims.Add(txl);
                        }
                        else
                        {
                            tx.ResultsWLims.Add(txl);
                        }
                    }

                    foreach (var p in t.Measurement.Parameters.OrderBy(x => x.ParameterId))
                    {
                        var tpi = new TxtExpIdVals(p.ParameterId);
                        tpi.Values.Add((p as IciBaseParameterWithGeneralValue).Value);
                        tx.MeasurementParameters.Add(tpi);
                    }
                    bo.Measurements.Add(tx);
                }
                builder.Append(bo.ToFormattedText());
                if (o.Children.Any()) ItterateChilds(o.Children, o, builder, guid);
            }
        }

        /// <summary>
        /// For each limit of the measurement, in the measurement's own order, the limit is added to
        /// res when an info entry with the same measurement id pairs this result id with that limit
        /// id. Result pairings are checked first, and sub-result pairings only when none matched.
        /// Example: result 4 with limits 2 and 9, where only the pair (4, 2) is listed, gets one
        /// limit, Id=2.
        /// </summary>
        private static void HandleLimit(IciMeasurementResult result, IciSingleTest convTest, TxtExpResultWithLimits res)
        {
            foreach (var l in convTest.Measurement.Limits)
            {
                foreach (var minfo in DataDisplayInfos.MeasurementInfoList)
                {
                    if (minfo.Id == convTest.Measurement.MeasurementId)
                    {
                        bool foundAsResult = false;
                        foreach (IMeasurementResultLimitWithComparerInfo rinfo in minfo.ResultLimitWithComparerInfoList)
                        {
                            if (rinfo.ResultInfo.Id == result.ResultId)
                            {
                                if (rinfo.LimitInfo.Id == l.LimitId)
                                {
                                    var lx = new TxtExpIdVals(l.LimitId);
                                    lx.Values.Add(l.Value);
                                    res.Limits.Add(lx);
                                    foundAsResult = true;
                                    // This break leaves only the pairing loop; the search goes on
                                    // with the next info entry and the next limit.
                                    break;
                                }
                            }
                        }

                        if (!foundAsResult)
                        {
                            foreach (IMeasurementResultLimitWithComparerInfo rinfo in minfo.SubResultLimitWithComparerInfoList)
                            {
                                if (rinfo.ResultInfo.Id == result.ResultId)
                                {
                                    if (rinfo.LimitInfo.Id == l.LimitId)
                                    {
                                        var lx = new TxtExpIdVals(l.LimitId);
                                        lx.Values.Add(l.Value);
                                        res.Limits.Add(lx);
                                        break;
                                    }
                                }
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Only the first info entry with the measurement's id is examined, because the break ends
        /// the search even without a match. With no matching entry, the result counts as a main
        /// result.
        /// </summary>
        private static bool IsSubResult(IciMeasurementResult result, IciSingleTest convTest)
        {
            foreach (var minfo in DataDisplayInfos.MeasurementInfoList)
            {
                if (minfo.Id == convTest.Measurement.MeasurementId)
                {
                    foreach (IMeasurementResultInfo rinfo in minfo.SubResultInfoList)
                    {
                        if (rinfo.Id == result.ResultId)
                        {
                            return true;
                        }
                    }
                    
                    break;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Base of every exported item: an id, which is -1 by default, plus GUID text.
    /// </summary>
    class TxtExpIdGuId : IToFormattedText
    {
        public int Id { get; set; } = -1;
        public string GuId { get; set; }
        public TxtExpIdGuId()
        {
        }

        public TxtExpIdGuId(int id, string guId)
        {
            Id = id;
            GuId = guId;
        }

        public string ToFormattedText(string mType, string prependix = null)
        {
            // Example: Id=12, empty GuId and mType "BO" give "BO[Id=12|GuId=]". When prependix is
            // given, it is put in front unchanged.
            string retVal = $"{mType}[Id={Id}|GuId={GuId}]";
            if(prependix != null) retVal = prependix + retVal;
            return retVal;
        }
    }

    class TxtExpIdVals : IToFormattedText
    {
        public int Id { get; set; } = -1;
        public List<string> Values { get; set; } = new List<string>();
        public TxtExpIdVals()
        {
        }

        public TxtExpIdVals(int id)
        {
            Id = id;
        }

        public string ToFormattedText(string mType, string prependix = null)
        {
            // Values are joined with "|" and trailing pipes are trimmed, so Id 5 with Values
            // ["3.2", ""] under ".SP" gives ".SP[Id=5].V=[3.2]". A pipe at the end of the last
            // value itself is trimmed too.
            string val = string.Join("|", Values);
            var retVal = $"{mType}[Id={Id}].V=[{val.TrimEnd('|')}]";
            if (prependix != null) retVal = prependix + retVal;
            return retVal;
        }
    }

    interface IToFormattedText
    {
        string ToFormattedText(string mType, string prependix = null);
    }

    class TxtExpBaseObject: TxtExpIdGuId
    {
        public TxtExpIdGuId Parent { get; set; }
        public List<TxtExpIdVals> Parameters { get; set; } = new List<TxtExpIdVals>();
        public List<TxtExpMeasurement> Measurements { get; set; } = new List<TxtExpMeasurement>();
        public TxtExpBaseObject()
        {
        }

        public TxtExpBaseObject(int id, string guId) : base(id, guId)
        {
        }

        /// <summary>
        /// Every line starts with this object's own "BO[Id=..|GuId=..]" text. The Parent line needs
        /// an id above -1 and a non-empty GuId, and a null Parent never meets that test.
        /// </summary>
        public string ToFormattedText()
        {
            var sb = new StringBuilder();
            var pref = ToFormattedText("BO");
            sb.AppendLine(pref);
            if(Parent?.Id > -1 && !string.IsNullOrEmpty(Parent?.GuId)) sb.AppendLine(pref + Parent?.ToFormattedText(".Parent"));
            foreach (var param in Parameters)
                sb.AppendLine(pref + param.ToFormattedText(".SP"));
            foreach (var meas in Measurements)
                sb.Append(meas.ToFormattedText(".M", pref));
            return sb.ToString();
        }
    }

    class TxtExpMeasurement : TxtExpIdGuId, IToFormattedText
    {
        public int MeasurementStatus { get; set; }
        public List<TxtExpIdVals> MeasurementParameters { get; set; } = new List<TxtExpIdVals>();
        public List<TxtExpResultWithLimits> ResultsWLims { get; set; } = new List<TxtExpResultWithLimits>();
        public List<TxtExpResultWithLimits> SubResultsWLims { get; set; } = new List<TxtExpResultWithLimits>();
        public TxtExpMeasurement()
        {
        }

        public TxtExpMeasurement(int id, string guId): base(id, guId)
        {
        }

        /// <summary>
        /// This method hides the base one. Because the class lists IToFormattedText again, calls
        /// through that interface also reach it. mType is not used here: the tag is always .M.
        /// Example line: "BO[Id=12|GuId=].M[Id=7|GuId=].S=[1]".
        /// </summary>
        public new string ToFormattedText(string mType, string prependix = null)
        {
            var sb = new StringBuilder();
            var pref = base.ToFormattedText(".M");
            if(prependix != null) pref = prependix + pref;
            sb.AppendLine(pref);
            sb.AppendLine(pref + $".S=[{MeasurementStatus}]");
            foreach (var mp in MeasurementParameters)
                sb.AppendLine(pref + mp.ToFormattedText(".MP"));
            // Main results are written before sub-results, each under the measurement prefix.
            foreach (var mr in ResultsWLims)
                sb.Append(mr.ToFormattedText(".MR", pref));
            foreach (var mr in SubResultsWLims)
                sb.Append(mr.ToFormattedText(".SMR", pref));
            return sb.ToString();
        }
    }

    class TxtExpResultWithLimits : TxtExpIdGuId, IToFormattedText
    {
        public List<TxtExpIdVals> Limits { get; set; } = new List<TxtExpIdVals>();
        public TxtExpIdVals Result { get; set; }
        public TxtExpResultWithLimits()
        {
        }

        /// <summary>
        /// Result must be set before rendering; this item's own Id and GuId are never written. The
        /// result line uses mType, while limit lines swap .MR for .ML and .SMR for .SML. ".SMR"
        /// does not contain ".MR", so the first Replace leaves it intact.
        /// </summary>
        public new string ToFormattedText(string mType, string prependix = null)
        {
            var sb = new StringBuilder();
            var pref = Result.ToFormattedText(mType);
            if (prependix != null) pref = prependix + pref;
            sb.AppendLine(pref);
            foreach (var limit in Limits)
            {
                var limitMType = mType.Replace(".MR", ".ML").Replace(".SMR", ".SML");
                var limPref = LimitFormattedText(limitMType, limit);
                // Limit lines carry only the measurement prefix, not the result's text, and
                // identify the result through RId instead.
                if (prependix != null) limPref = prependix + limPref;
                sb.AppendLine(limPref);
            }
            return sb.ToString();
        }

        private string LimitFormattedText(string prep, TxtExpIdVals limit)
        {
            string val = string.Join("|", limit.Values);
            // Example: limit 2 with value 10 on result 4 under ".ML" gives
            // ".ML[Id=2|RId=4].V=[10]".
            var retVal = $"{prep}[Id={limit.Id}|RId={Result.Id}].V=[{val.TrimEnd('|')}]";
            return retVal;
        }
    }
}
