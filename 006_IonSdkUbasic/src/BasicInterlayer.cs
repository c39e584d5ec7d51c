/*
 * Declares the contract that concrete subclasses implement: abstract operations taking string and
 * integer arguments, many paired with a Task-returning variant. Besides the abstract members, the
 * class has three shared helpers: a default error logger, a check against five comparison-operator
 * strings, and the constants those strings come from. Subclasses get no state from this class
 * beyond that static operator set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ion.Sdk.Ubasic
{
  internal abstract class BasicInterlayer
  {

    public abstract int FunctionId();
    public abstract int InstrumentId();
    public abstract int Compare(string a, string b, string c);
    public abstract Task<int> CompareAsync(string a, string b, string c);
    public abstract int ComparePercent(string a, string b, string c);
    public abstract Task<int> ComparePercentAsync(string a, string b, string c);
    public abstract void SetAvailable(string a);
    public abstract void SetNotAvailable(string a);
    public abstract void MemberSet(string a, string b);
    public abstract Task MemberSetAsync(string a, string b);
    public abstract void GlobalStatusSet(int a);
    public abstract Task GlobalStatusSetAsync(int a);
    public abstract void ResultStatusSet(string a, int b);
    public abstract int ResultStatusGet(string a);
    public abstract void Multiply(string a, string b, string c);
    public abstract Task MultiplyAsync(string a, string b, string c);
    public abstract void Divide(string a, string b, string c);
    public abstract Task DivideAsync(string a, string b, string c);
    public abstract void CalculateSum(string a, string b, string c);
    public abstract Task CalculateSumAsync(string a, string b, string c);
    public abstract void MemberAttributeSetAvaliable(string a, string b);
    public abstract Task MemberAttributeSetAvaliableAsync(string a, string b);
    public abstract void MemberAttributeSetNotAvaliable(string a, string b);
    public abstract Task MemberAttributeSetNotAvaliableAsync(string a, string b);
    public abstract void HardCodedRepairRv();
    public abstract void TableValue(string a, string b, string c, string d);
    public abstract Task TableValueAsync(string a, string b, string c, string d);
    public abstract int ComparePercentLoHi(string a, string b, string c, string d);
    public abstract Task<int> ComparePercentLoHiAsync(string a, string b, string c, string d);
    public abstract void ResultLimitLink(string a, string b);
    public abstract void ResultLimitUnLink(string a, string b);
    public abstract void Print(object a);
    public abstract void PrintLine(object a);
    /// <summary>
    /// Virtual, so a subclass may replace it. The default passes the message to Trace.TraceError,
    /// which reaches only the trace listeners registered at run time.
    /// </summary>
    public virtual void LogError(string a)
    {
      Trace.TraceError(a);
    }

    /// <summary>
    /// Matching is exact and case-sensitive under the default string comparer, with no trimming.
    /// For example "&lt;=" passes, while "=&lt;" and " &lt;" fail. A null argument returns false.
    /// </summary>
    protected bool IsCompareOperator(string a)
    {
      return CompareOperators.Contains(a);
    }

    /// <summary>
    /// These constants also build the set below, so a new operator constant is rejected by
    /// IsCompareOperator until it is added there as well.
    /// </summary>
    protected static class Operator
    {
      public const string LessThan = "<";
      public const string LessOrEqual = "<=";
      public const string GreaterThan = ">";
      public const string GreaterOrEqual = ">=";
      public const string Equal = "=";
    }


    /// <summary>
    /// Built once when the type initializes and never changed afterwards, so every instance shares
    /// the same lookup table.
    /// </summary>
    private static readonly HashSet<string> CompareOperators = new HashSet<string>
    {
      Operator.LessThan,
      Operator.LessOrEqual,
      Operator.GreaterThan,
      Operator.GreaterOrEqual,
      Operator.Equal
    };

  }
}
