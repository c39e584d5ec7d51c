/*
 * Carries out script instructions against scripted measurement objects by overriding the base
 * Ubasic interlayer, with synchronous and asynchronous twins that share the same logic. Each
 * instruction receives its operands as strings, and GetMemberType sorts each one by its first
 * character into a limit, result, parameter, socket, quoted text or number. ResolveValueData turns
 * an operand into a value. L, R and P names are looked up in the index given to the constructor, S
 * names in a per-instance socket store, and anything else is parsed as a number with unit or kept
 * as text. Arithmetic, copy and table instructions write their outcome either to a socket or to
 * the resolved scripted object through ResolveValue. Invalid operand values are mostly logged and
 * skipped, while unusable destinations and a few lookups raise InvalidMemberException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Ion.Sdk.Ddr;
using Ion.Sdk.Ici.Data;
using Ion.Sdk.Ubasic;

namespace Ion.Sdk.Idi
{
    /// <summary>
    /// Basic interlayer.
    /// </summary>
    internal sealed class BasicInterlayer : Ubasic.BasicInterlayer
    {
        #region constructors

        /// <summary>
        /// Initializes a new instance of <see cref="BasicInterlayer"/> class.
        /// </summary>
        /// <param name="index">
        /// A context in which a script is executed.
        /// </param>
        public BasicInterlayer(ScriptedObject.Index index)
        {
            // The index is kept for the instance's whole life, and every member lookup, FunctionId
            // and the global status instructions go through it. It is not checked for null here.
            this.index = index;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="BasicInterlayer"/> class.
        /// </summary>
        /// <param name="provider">
        /// Context provider.
        /// </param>
        public BasicInterlayer(ScriptedObject.IIndexProvider provider)
            : this(provider.GetIndex())
        {
        }

        #endregion

        #region basic instructions

        /// <inheritdoc />
        public override int FunctionId()
        {
            // Returns the Id of the owner's info when that info is an IIdentifiableObject. A null
            // info or any other type yields 0.
            return (index.Owner.GetInfo() as IIdentifiableObject)?.Id ?? 0;
        }

        /// <inheritdoc />
        public override int InstrumentId()
        {
            // No instrument is tracked by this interlayer, so the id is always 0.
            return 0;
        }

        /// <inheritdoc />
        public override int Compare(string member1, string @operator, string member2)
        {
            // Only the left operand's type is worked out up front, because a missing result on the
            // left is reported differently from other missing operands. The right operand is
            // classified inside ResolveValueData.
            var memberType = GetMemberType(member1);

            var firstMember = this.ResolveValueData(member1, memberType);

            var secondMember = this.ResolveValueData(member2);

            // A left operand that is a result, meaning its name starts with R, and has no object
            // or no valid value reports the integer of GeneralStatus.Undefined rather than 0.
            if ((firstMember == null || !firstMember.IsValid) && memberType == MemberType.Result)
            {
                return (int)GeneralStatus.Undefined;
            }

            // Any other missing or invalid operand ends the comparison with 0. This includes a
            // socket that was never written, which the socket store returns as null.
            if (firstMember == null || secondMember == null || !firstMember.IsValid || !secondMember.IsValid)
            {
                return 0;
            }

            // Operator validity is checked only after both operands resolve, so an unknown
            // operator with a missing operand returns 0 without logging.
            if (!this.IsCompareOperator(@operator))
            {
                this.LogError("::compare invalid operator:" + @operator);
                return 0;
            }

            // Result codes are 1 when the relation holds, 0 when the values are uncomparable, and
            // the default 2 when they are comparable but the relation is false. For example, '<'
            // with a Greater outcome keeps 2, while '=' with an Equal outcome gives 1.
            var resultCode = 2;

            // One CompareTo outcome serves every operator, and the chain below only maps it to a
            // code.
            var compareResult = firstMember.CompareTo(secondMember);

            if (@operator == "<" && compareResult == ValueDataCompareResult.Lesser)
            {
                resultCode = 1;
            }
            else if (@operator == "<=" && (compareResult == ValueDataCompareResult.Lesser || compareResult == ValueDataCompareResult.Equal))
            {
                resultCode = 1;
            }
            else if (@operator == "=" && compareResult == ValueDataCompareResult.Equal)
            {
                resultCode = 1;
            }
            else if (@operator == ">" && compareResult == ValueDataCompareResult.Greater)
            {
                resultCode = 1;
            }
            else if (@operator == ">=" && (compareResult == ValueDataCompareResult.Greater || compareResult == ValueDataCompareResult.Equal))
            {
                resultCode = 1;
            }
            else if (compareResult == ValueDataCompareResult.Uncomparable)
            {
                // This branch is reached only when the operator's own test failed. Each operator
                // test needs a Lesser, Equal or Greater outcome, so Uncomparable always lands here
                // and replaces the default 2 with 0.
                resultCode = 0;
            }

            return resultCode;
        }

        /// <inheritdoc />
        public override async Task<int> CompareAsync(string member1, string @operator, string member2)
        {
            // Same steps and codes as Compare, but operands resolve through ResolveValueDataAsync
            // and the comparison uses CompareToAsync. The awaits run one after another, left
            // operand first.
            var memberType = GetMemberType(member1);

            var firstMember = await this.ResolveValueDataAsync(member1, memberType);

            var secondMember = await this.ResolveValueDataAsync(member2);

            if ((firstMember == null || !firstMember.IsValid) && memberType == MemberType.Result)
            {
                return (int)GeneralStatus.Undefined;
            }

            if (firstMember == null || secondMember == null || !firstMember.IsValid || !secondMember.IsValid)
            {
                return 0;
            }

            if (!this.IsCompareOperator(@operator))
            {
                this.LogError("::compare invalid operator:" + @operator);
                return 0;
            }

            var resultCode = 2;

            // CompareToAsync is the only change in the comparison itself, and the operator mapping
            // below matches Compare exactly.
            var compareResult = await firstMember.CompareToAsync(secondMember);

            if (@operator == "<" && compareResult == ValueDataCompareResult.Lesser)
            {
                resultCode = 1;
            }
            else if (@operator == "<=" && (compareResult == ValueDataCompareResult.Lesser || compareResult == ValueDataCompareResult.Equal))
            {
                resultCode = 1;
            }
            else if (@operator == "=" && compareResult == ValueDataCompareResult.Equal)
            {
                resultCode = 1;
            }
            else if (@operator == ">" && compareResult == ValueDataCompareResult.Greater)
            {
                resultCode = 1;
            }
            else if (@operator == ">=" && (compareResult == ValueDataCompareResult.Greater || compareResult == ValueDataCompareResult.Equal))
            {
                resultCode = 1;
            }
            else if (compareResult == ValueDataCompareResult.Uncomparable)
            {
                resultCode = 0;
            }

            return resultCode;
        }

        /// <inheritdoc />
        public override int ComparePercent(string member, string percentMember, string nominalMember)
        {
            var memberType = this.GetMemberType(member);

            // Only the tested value is validated. The percent and nominal operands are passed on
            // as resolved, even if null or text, and CompareTo decides how to treat them.
            var testResult = this.ResolveValueData(member, memberType);
            var percent = this.ResolveValueData(percentMember);
            var nominal = this.ResolveValueData(nominalMember);

            // Unlike Compare, a missing or invalid tested value gives Undefined whatever its kind,
            // not only for results.
            if (testResult == null || !testResult.IsValid)
            {
                return (int)GeneralStatus.Undefined;
            }

            // The outcome of CompareTo is cast straight to int and is not mapped to the 0, 1, 2
            // scheme that Compare builds.
            return (int)testResult.CompareTo(nominal, percent);
        }

        /// <inheritdoc />
        public override async Task<int> ComparePercentAsync(string member, string percentMember, string nominalMember)
        {
            // Mirrors ComparePercent with each operand awaited in turn, while the final CompareTo
            // call stays synchronous.
            var memberType = this.GetMemberType(member);

            var testResult = await this.ResolveValueDataAsync(member, memberType);
            var percent = await this.ResolveValueDataAsync(percentMember);
            var nominal = await this.ResolveValueDataAsync(nominalMember);

            if (testResult == null || !testResult.IsValid)
            {
                return (int)GeneralStatus.Undefined;
            }

            return (int)testResult.CompareTo(nominal, percent);
        }

        /// <inheritdoc />
        public override int ComparePercentLoHi(string member1, string memberPercentLo, string memberPercentHi, string memberNominal)
        {
            var memberType = this.GetMemberType(member1);

            var testResult = this.ResolveValueData(member1, memberType);
            var percentLo = this.ResolveValueData(memberPercentLo);
            var percentHi = this.ResolveValueData(memberPercentHi);
            var nominal = this.ResolveValueData(memberNominal);

            // Because && binds tighter than ||, the test reads as no value at all, or a result
            // whose text is empty. A parameter or limit with empty text, or any value that is
            // invalid but has text, still goes on to CompareTo, since IsValid is not consulted
            // here.
            if (testResult == null || memberType == MemberType.Result && string.IsNullOrEmpty(testResult.ToText()))
            {
                return (int)GeneralStatus.Undefined;
            }

            // CompareTo receives the nominal, the lower percent and the upper percent in that
            // order. None of the three is checked for null first.
            return (int)testResult.CompareTo(nominal, percentLo, percentHi);
        }

        /// <inheritdoc />
        public override async Task<int> ComparePercentLoHiAsync(string member1, string memberPercentLo, string memberPercentHi, string memberNominal)
        {
            // Same rule as ComparePercentLoHi, with operands awaited in the order tested value,
            // low percent, high percent, nominal.
            var memberType = this.GetMemberType(member1);

            var testResult = await this.ResolveValueDataAsync(member1, memberType);
            var percentLo = await this.ResolveValueDataAsync(memberPercentLo);
            var percentHi = await this.ResolveValueDataAsync(memberPercentHi);
            var nominal = await this.ResolveValueDataAsync(memberNominal);

            if (testResult == null || memberType == MemberType.Result && string.IsNullOrEmpty(testResult.ToText()))
            {
                return (int)GeneralStatus.Undefined;
            }

            return (int)testResult.CompareTo(nominal, percentLo, percentHi);
        }

        /// <inheritdoc />
        public override void SetAvailable(string member)
        {
            // The name goes straight to the index with no prefix check. When the index yields
            // null, the instruction does nothing.
            var target = this.index[member];

            if (target == null)
            {
                return;
            }

            target.SetAvailable(true);
        }

        /// <inheritdoc />
        public override void SetNotAvailable(string member)
        {
            // Same lookup as SetAvailable; passing false is the only difference.
            var target = this.index[member];

            if (target == null)
            {
                return;
            }

            target.SetAvailable(false);
        }

        /// <inheritdoc />
        public override void MemberSet(string member, string value)
        {
            // The destination's kind decides where the value goes. Numbers and quoted text cannot
            // hold a value, so they throw before the source is even resolved.
            var memberType = GetMemberType(member);

            if (memberType == MemberType.Number || memberType == MemberType.Text)
            {
                throw new InvalidMemberException(
                    $"Невозможно найти поле \"{member}\" из-за недопустимого типа \"{memberType}\"",
                    nameof(memberType));
            }

            // The source may be any operand kind. For example, R3 copies a result's value, S1 a
            // socket's value, and an unprefixed literal is parsed as a number or kept as text.
            var memberValue = this.ResolveValueData(value);

            // A null value and a value whose text is empty are both refused with two log lines,
            // and the destination is left unchanged.
            if (string.IsNullOrEmpty(memberValue?.ToText()))
            {
                this.LogError("Невозможно найти значения поля");
                this.LogError("::set_member неверные входные данные");

                return;
            }

            // Socket destinations are stored in the in-memory socket store, replacing any earlier
            // value under the same name.
            if (memberType == MemberType.Socket)
            {
                this.sockets[member] = memberValue;

                return;
            }

            // Passing memberType avoids classifying the name a second time. Only L, R and P
            // destinations can yield an object here.
            var memberObj = this.ResolveScriptedObject(member, memberType);

            // A named limit, result or parameter that the index cannot supply is skipped silently,
            // whereas Multiply throws in that case.
            if (memberObj == null)
            {
                return;
            }

            memberObj.ResolveValue(memberValue);
        }

        /// <inheritdoc />
        public override async Task MemberSetAsync(string member1, string member2)
        {
            // Async twin of MemberSet. Only the source operand is awaited; the destination lookup
            // and ResolveValue stay synchronous.
            var memberType = this.GetMemberType(member1);

            if (memberType == MemberType.Number || memberType == MemberType.Text)
            {
                throw new InvalidMemberException(
                    $"Невозможно найти поле \"{member1}\" из-за недопустимого типа \"{memberType}\"",
                    nameof(memberType));
            }

            var memberValue = await this.ResolveValueDataAsync(member2);

            if (string.IsNullOrEmpty(memberValue?.ToText()))
            {
                this.LogError("Невозможно найти значения поля");
                this.LogError("::set_member неверные входные данные");

                return;
            }

            if (memberType == MemberType.Socket)
            {
                this.sockets[member1] = memberValue;

                return;
            }

            var memberObj = this.ResolveScriptedObject(member1, memberType);

            if (memberObj == null)
            {
                return;
            }

            memberObj.ResolveValue(memberValue);
        }

        /// <inheritdoc />
        public override void GlobalStatusSet(int status)
        {
            (this.index.Owner as EmptyMeasurement)?.SetStatus((GeneralStatus)status);
        }

        /// <inheritdoc />
        public override Task GlobalStatusSetAsync(int status)
        {
            // When the owner is not an EmptyMeasurement, the null-conditional yields null and a
            // completed task is returned, so awaiting callers never receive a null task. As in
            // GlobalStatusSet, the int is cast to GeneralStatus directly, without the
            // ResolveStatus mapping that ResultStatusSet uses.
            return (this.index.Owner as EmptyMeasurement)?.SetStatusAsync((GeneralStatus)status) ?? Task.CompletedTask;
        }

        /// <inheritdoc />
        public override void ResultStatusSet(string member, int status)
        {
            var memberType = GetMemberType(member);
            var target = this.index[member];

            // Both conditions throw the same exception: a name not starting with R, or an R name
            // the index lacks.
            if (memberType != MemberType.Result || target == null)
            {
                throw new InvalidMemberException("Неверный тип поля", "::result_status_set");
            }

            // The integer code goes through ResolveStatus, so 1, 2 and 5 select True, Aborted and
            // Undefined. Any other number, 0 and 7 alike, means False.
            target.Status = this.ResolveStatus(status);
        }

        /// <inheritdoc />
        public override int ResultStatusGet(string member)
        {
            var memberType = this.GetMemberType(member);
            var target = this.index[member];

            if (memberType != MemberType.Result || target == null)
            {
                throw new InvalidMemberException("Неверный тип поля", "::result_status_get");
            }

            // Returns the enum member's own integer, with ResolveStatus not applied in reverse.
            // Reading back a status set with code 5 therefore yields whatever integer
            // GeneralStatus.Undefined has.
            return (int)target.Status;
        }

        /// <inheritdoc />
        public override void Multiply(string memberTo, string member1, string member2)
        {
            var memberType = this.GetMemberType(memberTo);
            // The target is looked up before any check. For socket, text and number destinations,
            // ResolveScriptedObject returns null.
            var target = this.ResolveScriptedObject(memberTo);

            // Any destination without an object throws here unless it is a socket, which needs
            // none.
            if (target == null && memberType != MemberType.Socket)
            {
                throw new InvalidMemberException($"Невозможно найти поле \"{memberTo}\"", "::muliply");
            }

            if (memberType == MemberType.Text || memberType == MemberType.Number)
            {
                throw new InvalidMemberException(
                    $"Поле \"{memberTo}\" не может быть типом \"{memberType}\"",
                    $"::multiply");
            }

            // Operands are read only after the destination checks, so a bad destination throws
            // before anything is resolved.
            var valueData1 = this.ResolveValueData(member1);
            var valueData2 = this.ResolveValueData(member2);

            // Both operands must have non-empty text and must not be text values. An unprefixed
            // operand that fails number parsing falls back to TextValueData, so an input such as
            // abc is rejected here. So is a socket never written, which resolves to null.
            if (string.IsNullOrEmpty(valueData1?.ToText()) || string.IsNullOrEmpty(valueData2?.ToText()) ||
                valueData1 is TextValueData || valueData2 is TextValueData)
            {
                // The log shows the operand names and their texts. EMPTY stands in for a missing
                // value, while an empty text prints as nothing.
                this.LogError("::multiply: неверный аргумент, неверные значения полей \"" + member1 + " * " + member2 + "\": \"" + (valueData1?.ToText() ?? "EMPTY") + " * " + (valueData2?.ToText() ?? "EMPTY") + "\"");
                this.LogError("::multiply невалидные данные");

                return;
            }

            // How the values multiply, units included, is left to IValueData.Multiply. A null
            // return means the pair cannot be multiplied.
            var multiplyResult = valueData1.Multiply(valueData2);

            if (multiplyResult == null)
            {
                this.LogError("::multiply: ошибка при умножении \"" + valueData1.ToText() + " * " + valueData2.ToText() + "\", значения не могут быть умножены");
                this.LogError("::multiply подсчитать значения");

                return;
            }

            // A socket destination stores the product in the socket store. Every other destination
            // reaching this point has a non-null target, because the first check threw otherwise.
            if (memberType == MemberType.Socket)
            {
                this.sockets[memberTo] = multiplyResult;
            }
            else
            {
                target.ResolveValue(multiplyResult);
            }
        }

        /// <inheritdoc />
        public override async Task MultiplyAsync(string memberTo, string member1, string member2)
        {
            // Same checks and order as Multiply. Only operand resolution is awaited, and the
            // multiplication itself runs synchronously.
            var memberType = this.GetMemberType(memberTo);
            var target = this.ResolveScriptedObject(memberTo);

            if (target == null && memberType != MemberType.Socket)
            {
                throw new InvalidMemberException($"Невозможно найти поле \"{memberTo}\"", "::muliply");
            }

            if (memberType == MemberType.Text || memberType == MemberType.Number)
            {
                throw new InvalidMemberException(
                    $"Поле \"{memberTo}\" не может быть типом \"{memberType}\"",
                    $"::multiply");
            }

            var valueData1 = await this.ResolveValueDataAsync(member1);
            var valueData2 = await this.ResolveValueDataAsync(member2);

            if (string.IsNullOrEmpty(valueData1?.ToText()) || string.IsNullOrEmpty(valueData2?.ToText()) ||
                valueData1 is TextValueData || valueData2 is TextValueData)
            {
                this.LogError("::multiply: неверный аргумент, неверные значения полей \"" + member1 + " * " + member2 + "\": \"" + (valueData1?.ToText() ?? "EMPTY") + " * " + (valueData2?.ToText() ?? "EMPTY") + "\"");
                this.LogError("::multiply невалидные данные");

                return;
            }

            var multiplyResult = valueData1.Multiply(valueData2);

            if (multiplyResult == null)
            {
                this.LogError("::multiply: ошибка при умножении \"" + valueData1.ToText() + " * " + valueData2.ToText() + "\", значения не могут быть умножены");
                this.LogError("::multiply подсчитать значения");

                return;
            }

            if (memberType == MemberType.Socket)
            {
                this.sockets[memberTo] = multiplyResult;
            }
            else
            {
                target.ResolveValue(multiplyResult);
            }
        }

        /// <inheritdoc />
        public override void Divide(string memberTo, string member1, string member2)
        {
            var memberType = this.GetMemberType(memberTo);
            var target = this.ResolveScriptedObject(memberTo);

            // Unlike Multiply, only a missing limit, result or parameter throws here. Text and
            // number destinations reach the next check and throw with the type message.
            if (target == null && (memberType == MemberType.Limit || memberType == MemberType.Result || memberType == MemberType.Parameter))
            {
                throw new InvalidMemberException($"Невозможно найти поле \"{memberTo}\"", "::divide");
            }

            if (memberType == MemberType.Text || memberType == MemberType.Number)
            {
                throw new InvalidMemberException(
                    $"Поле \"{memberTo}\" не может быть типом \"{memberType}\"",
                    $"::divide");
            }

            var valueData1 = this.ResolveValueData(member1);
            var valueData2 = this.ResolveValueData(member2);

            // Same operand rule as Multiply: both texts must be non-empty and neither operand may
            // be a text value.
            if (string.IsNullOrEmpty(valueData1?.ToText()) || string.IsNullOrEmpty(valueData2?.ToText()) ||
                valueData1 is TextValueData || valueData2 is TextValueData)
            {
                // Unlike Multiply's log, EMPTY here also replaces an empty text, not only a
                // missing value.
                this.LogError("::divide: неверный аргумент, неверные значения полей \"" + member1 + " * " + member2 + "\": \"" + (string.IsNullOrEmpty(valueData1?.ToText()) ? "EMPTY" : valueData1.ToText()) + " * " + (string.IsNullOrEmpty(valueData2?.ToText()) ? "EMPTY" : valueData2.ToText()) + "\"");
                this.LogError("::divide невалидные данные");

                return;
            }

            // Division rules, including a zero divisor, are up to IValueData.Divide. Only a null
            // return is handled, by logging and leaving the destination unchanged.
            var divideResult = valueData1.Divide(valueData2);

            if (divideResult == null)
            {
                this.LogError("::divide: ошибка при делении \"" + valueData1.ToText() + " / " + valueData2.ToText() + "\", значения не могут быть поделены");
                this.LogError("::divide подсчитать значения");

                return;
            }

            // A socket result ends the method early; otherwise the quotient goes to the target
            // through ResolveValue.
            if (memberType == MemberType.Socket)
            {
                this.sockets[memberTo] = divideResult;

                return;
            }

            target.ResolveValue(divideResult);
        }

        /// <inheritdoc />
        public override async Task DivideAsync(string memberTo, string member1, string member2)
        {
            // Async twin of Divide. Operands are awaited in order and the division itself stays
            // synchronous.
            var memberType = this.GetMemberType(memberTo);
            var target = this.ResolveScriptedObject(memberTo);

            if (target == null && (memberType == MemberType.Limit || memberType == MemberType.Result || memberType == MemberType.Parameter))
            {
                throw new InvalidMemberException($"Невозможно найти поле \"{memberTo}\"", "::divide");
            }

            if (memberType == MemberType.Text || memberType == MemberType.Number)
            {
                throw new InvalidMemberException(
                    $"Поле \"{memberTo}\" не может быть типом \"{memberType}\"",
                    $"::divide");
            }

            var valueData1 = await this.ResolveValueDataAsync(member1);
            var valueData2 = await this.ResolveValueDataAsync(member2);

            if (string.IsNullOrEmpty(valueData1?.ToText()) || string.IsNullOrEmpty(valueData2?.ToText()) ||
                valueData1 is TextValueData || valueData2 is TextValueData)
            {
                this.LogError("::divide: неверный аргумент, неверные значения полей \"" + member1 + " * " + member2 + "\": \"" + (string.IsNullOrEmpty(valueData1?.ToText()) ? "EMPTY" : valueData1.ToText()) + " * " + (string.IsNullOrEmpty(valueData2?.ToText()) ? "EMPTY" : valueData2.ToText()) + "\"");
                this.LogError("::divide невалидные данные");

                return;
            }

            var divideResult = valueData1.Divide(valueData2);

            if (divideResult == null)
            {
                this.LogError("::divide: ошибка при делении \"" + valueData1.ToText() + " / " + valueData2.ToText() + "\", значения не могут быть поделены");
                this.LogError("::divide подсчитать значения");

                return;
            }

            if (memberType == MemberType.Socket)
            {
                this.sockets[memberTo] = divideResult;

                return;
            }

            target.ResolveValue(divideResult);
        }

        /// <inheritdoc />
        public override void CalculateSum(string memberResult, string member1, string member2)
        {
            // Adds two operands using the same destination checks, operand rule and write-back as
            // Divide. Only the IValueData call differs, which here is CalculateSum.
            var memberType = this.GetMemberType(memberResult);
            var target = this.ResolveScriptedObject(memberResult);

            if (target == null && (memberType == MemberType.Limit || memberType == MemberType.Result || memberType == MemberType.Parameter))
            {
                throw new InvalidMemberException($"Невозможно найти поле \"{memberResult}\"", "::calculate_sum");
            }

            if (memberType == MemberType.Text || memberType == MemberType.Number)
            {
                throw new InvalidMemberException(
                    $"Поле \"{memberResult}\" не может быть типом \"{memberType}\"",
                    $"::calculate_sum");
            }

            var valueData1 = this.ResolveValueData(member1);
            var valueData2 = this.ResolveValueData(member2);

            if (string.IsNullOrEmpty(valueData1?.ToText()) || string.IsNullOrEmpty(valueData2?.ToText()) ||
                valueData1 is TextValueData || valueData2 is TextValueData)
            {
                this.LogError("::calculate_sum: неверный аргумент, неверные значения полей \"" + member1 + " + " + member2 + "\": \"" + (string.IsNullOrEmpty(valueData1?.ToText()) ? "EMPTY" : valueData1.ToText()) + " * " + (string.IsNullOrEmpty(valueData2?.ToText()) ? "EMPTY" : valueData2.ToText()) + "\"");
                this.LogError("::calculate_sum невалидные данные");

                return;
            }

            var sumResult = valueData1.CalculateSum(valueData2);

            // A null sum, returned for values that cannot be added, is logged, and the destination
            // keeps its old value.
            if (sumResult == null)
            {
                this.LogError("::calculate_sum: ошибка при сложении \"" + valueData1.ToText() + " + " + valueData2.ToText() + "\", невозможно произвести сложение со значениями");
                this.LogError("::calculate_sum подсчитать значения");

                return;
            }

            if (memberType == MemberType.Socket)
            {
                this.sockets[memberResult] = sumResult;

                return;
            }

            target.ResolveValue(sumResult);
        }

        /// <inheritdoc />
        public override async Task CalculateSumAsync(string memberResult, string member1, string member2)
        {
            // Async twin of CalculateSum with the same order of checks. Only operand resolution is
            // awaited.
            var memberType = this.GetMemberType(memberResult);
            var target = this.ResolveScriptedObject(memberResult);

            if (target == null && (memberType == MemberType.Limit || memberType == MemberType.Result || memberType == MemberType.Parameter))
            {
                throw new InvalidMemberException($"Невозможно найти поле \"{memberResult}\"", "::calculate_sum");
            }

            if (memberType == MemberType.Text || memberType == MemberType.Number)
            {
                throw new InvalidMemberException(
                    $"Поле \"{memberResult}\" не может быть типом \"{memberType}\"",
                    $"::calculate_sum");
            }

            var valueData1 = await this.ResolveValueDataAsync(member1);
            var valueData2 = await this.ResolveValueDataAsync(member2);

            if (string.IsNullOrEmpty(valueData1?.ToText()) || string.IsNullOrEmpty(valueData2?.ToText()) ||
                valueData1 is TextValueData || valueData2 is TextValueData)
            {
                this.LogError("::calculate_sum: неверный аргумент, неверные значения полей \"" + member1 + " + " + member2 + "\": \"" + (string.IsNullOrEmpty(valueData1?.ToText()) ? "EMPTY" : valueData1.ToText()) + " * " + (string.IsNullOrEmpty(valueData2?.ToText()) ? "EMPTY" : valueData2.ToText()) + "\"");
                this.LogError("::calculate_sum невалидные данные");

                return;
            }

            var sumResult = valueData1.CalculateSum(valueData2);

            if (sumResult == null)
            {
                this.LogError("::calculate_sum: ошибка при сложении \"" + valueData1.ToText() + " + " + valueData2.ToText() + "\", невозможно произвести сложение со значениями");
                this.LogError("::calculate_sum подсчитать значения");

                return;
            }

            if (memberType == MemberType.Socket)
            {
                this.sockets[memberResult] = sumResult;

                return;
            }

            target.ResolveValue(sumResult);
        }

        /// <inheritdoc />
        public override void MemberAttributeSetAvaliable(string member, string attribute)
        {
            var memberType = this.GetMemberType(member);

            // Only limits and parameters are accepted here. A result, socket or literal
            // destination throws.
            if (memberType != MemberType.Limit && memberType != MemberType.Parameter)
            {
                throw new InvalidMemberException(
                    $"Неверный тип поля \"{memberType}\". Тип поля должен быть \"{MemberType.Result}\" или \"{MemberType.Parameter}\"",
                    nameof(memberType));
            }

            var target = this.ResolveScriptedObject(member, memberType);
            // The attribute operand is resolved like any other operand. A quoted name such as 'x'
            // becomes the text x, and a socket name reads the value stored under it.
            var result = this.ResolveValueData(attribute).ToText();

            // An empty attribute text is ignored. A missing target is tolerated by the
            // null-conditional call.
            if (!string.IsNullOrEmpty(result))
            {
                target?.SetAvailable(result, true);
            }
        }

        /// <inheritdoc />
        public override async Task MemberAttributeSetAvaliableAsync(string member, string attribute)
        {
            // Async twin of MemberAttributeSetAvaliable. The attribute is awaited, and its text is
            // read twice: once for the check and once for the call.
            var memberType = this.GetMemberType(member);

            if (memberType != MemberType.Limit && memberType != MemberType.Parameter)
            {
                throw new InvalidMemberException(
                    $"Неверный тип поля \"{memberType}\". Тип поля должен быть \"{MemberType.Result}\" или \"{MemberType.Parameter}\"",
                    nameof(memberType));
            }

            var target = this.ResolveScriptedObject(member, memberType);
            var result = await this.ResolveValueDataAsync(attribute);

            if (!string.IsNullOrEmpty(result.ToText()))
            {
                target?.SetAvailable(result.ToText(), true);
            }
        }

        /// <inheritdoc />
        public override void MemberAttributeSetNotAvaliable(string member, string attribute)
        {
            var memberType = this.GetMemberType(member);

            if (memberType != MemberType.Limit && memberType != MemberType.Parameter)
            {
                throw new InvalidMemberException(
                    $"Неверный тип поля \"{memberType}\". Тип поля должен быть \"{MemberType.Result}\" или \"{MemberType.Parameter}\"",
                    nameof(memberType));
            }

            // Unlike the available variant, a missing target returns before the attribute is even
            // resolved.
            var target = this.ResolveScriptedObject(member, memberType);

            if (target == null)
            {
                return;
            }

            var result = this.ResolveValueData(attribute).ToText();

            if (!string.IsNullOrEmpty(result))
            {
                target.SetAvailable(result, false);
            }
        }

        /// <inheritdoc />
        public override async Task MemberAttributeSetNotAvaliableAsync(string member, string attribute)
        {
            // Async twin of MemberAttributeSetNotAvaliable, keeping the early return for a missing
            // target before the attribute is awaited.
            var memberType = this.GetMemberType(member);

            if (memberType != MemberType.Limit && memberType != MemberType.Parameter)
            {
                throw new InvalidMemberException(
                    $"Неверный тип поля \"{memberType}\". Тип поля должен быть \"{MemberType.Result}\" или \"{MemberType.Parameter}\"",
                    nameof(memberType));
            }

            var target = this.ResolveScriptedObject(member, memberType);

            if (target == null)
            {
                return;
            }

            var result = await this.ResolveValueDataAsync(attribute);

            if (!string.IsNullOrEmpty(result.ToText()))
            {
                target.SetAvailable(result.ToText(), false);
            }
        }

        /// <inheritdoc />
        public override void HardCodedRepairRv()
        {
        }

        /// <inheritdoc />
        public override void TableValue(string memberTable, string memberRatedCurrent, string memberDisconnectionTime, string memberValue)
        {
            // Each of the three operands must name a scripted object whose value container is a
            // MeasurementParameter. The as casts turn any other shape into null, and each null is
            // checked below with its own log line.
            var param = (this.ResolveScriptedObject(memberTable) as ScriptedObject)?.GetValueContainer() as MeasurementParameter;
            var ratedCurrentParameter = (this.ResolveScriptedObject(memberRatedCurrent) as ScriptedObject)?.GetValueContainer() as MeasurementParameter;
            var disconnectionTimeParameter = (this.ResolveScriptedObject(memberDisconnectionTime) as ScriptedObject)?.GetValueContainer() as MeasurementParameter;

            if (param == null)
            {
                this.LogError("::table_value не удается найти таблицу");
                this.LogError("::table_value");

                return;
            }

            if (ratedCurrentParameter == null)
            {
                this.LogError("::table_value не удается найти поле номинального значения");
                this.LogError("::table_value");

                return;
            }

            if (disconnectionTimeParameter == null)
            {
                this.LogError("::table_value не удается найти поле времени разрыва");
                this.LogError("::table_value");

                return;
            }

            // The rated current and disconnection time parameters must also hold a value, because
            // their text is parsed further down.
            if (ratedCurrentParameter.Value == null)
            {
                this.LogError("::table_value отсутствует нормальное значение номинала");
                this.LogError("::table_value");

                return;
            }

            if (disconnectionTimeParameter.Value == null)
            {
                this.LogError("::table_value отсутствует нормальное значение времени");
                this.LogError("::table_value");

                return;
            }

            // The table parameter's value supplies a key. The fuse type whose Info.Name equals
            // that key is then looked up among all fuse types of the parameter's measurement.
            var measurement = param.Measurement;
            var tableParameterKey = param.Value.GetKey();
            var tableParameter = FuseType.GetAll(measurement).FirstOrDefault(e => e.Info.Name == tableParameterKey);

            // Unlike the other lookups in this method, a missing fuse type throws instead of
            // logging.
            if (tableParameter == null)
            {
                throw new InvalidMemberException($"Номинал {memberTable} не имеет параметра таблицы {tableParameterKey}");
            }

            // The regex keeps only the first numeric run found in the text: digits, an optional
            // comma with more digits, and an optional dot with more digits. The unit suffix lies
            // outside the captured group. For example, 16A gives 16, 1,5 s gives 1,5 and 400ms
            // gives 400, while text with no digits gives an empty string.
            var ratedCurrentValue = Regex.Match(ratedCurrentParameter.Value.GetText(), @"(\d+,?\d*\.?\d*)(?:mA|A)?").Groups[1].Value;
            var disconnectionTimeValue = Regex.Match(disconnectionTimeParameter.Value.GetText(), @"(\d+,?\d*\.?\d*)(?:ms|s|msec|sec)?").Groups[1].Value;

            // The first fuse whose RatedCurrent and DisconnectionTime both equal the captured
            // strings is taken. The strings carry no unit and are not normalized, so 16 and 16.0
            // remain different texts.
            var fuse = tableParameter.Fuses
                .FirstOrDefault(e =>
                {
                    return e.RatedCurrent.Equals(ratedCurrentValue)
                        && e.DisconnectionTime.Equals(disconnectionTimeValue);
                });

            // The result stays null when no fuse matches or the matched fuse has no limit, and
            // that null is still written to the destination below.
            NumberWithUnitValueData resultLimitValueData = null;

            if (fuse != null && fuse.LimitValue != null)
            {
                // The limit is rebuilt from text as the number, a space and the fuse type's unit.
                // For example, a LimitValue of 80 with unit A gives the text 80 A.
                resultLimitValueData = NumberWithUnitValueData.From($"{fuse.LimitValue} {tableParameter.Info.Unit}");
            }

            // The destination is classified only now, after the lookup. A socket receives the
            // value even when it is null.
            var memberResultType = this.GetMemberType(memberValue);

            if (memberResultType == MemberType.Socket)
            {
                this.sockets[memberValue] = resultLimitValueData;

                return;
            }

            // For a limit, result or parameter destination, the value is handed to the container's
            // ResolveValue.
            var memberResultContainer = this.ResolveScriptedObject(memberValue, memberResultType);
            memberResultContainer.ResolveValue(resultLimitValueData);
        }

        /// <inheritdoc />
        public override async Task TableValueAsync(string memberTable, string memberRatedCurrent, string memberDisconnectionTime, string memberValue)
        {
            // Async twin of TableValue. Fuse types, parameter texts, the fuse list and the limit
            // value are fetched with their async calls, while every check and the write-back
            // follow the same order.
            var param = (this.ResolveScriptedObject(memberTable) as ScriptedObject)?.GetValueContainer() as MeasurementParameter;
            var ratedCurrentParameter = (this.ResolveScriptedObject(memberRatedCurrent) as ScriptedObject)?.GetValueContainer() as MeasurementParameter;
            var disconnectionTimeParameter = (this.ResolveScriptedObject(memberDisconnectionTime) as ScriptedObject)?.GetValueContainer() as MeasurementParameter;

            if (param == null)
            {
                this.LogError("::table_value не удается найти таблицу");
                this.LogError("::table_value");

                return;
            }

            if (ratedCurrentParameter == null)
            {
                this.LogError("::table_value не удается найти поле номинального значения");
                this.LogError("::table_value");

                return;
            }

            if (disconnectionTimeParameter == null)
            {
                this.LogError("::table_value не удается найти поле времени разрыва");
                this.LogError("::table_value");

                return;
            }

            if (ratedCurrentParameter.Value == null)
            {
                this.LogError("::table_value отсутствует нормальное значение номинала");
                this.LogError("::table_value");

                return;
            }

            if (disconnectionTimeParameter.Value == null)
            {
                this.LogError("::table_value отсутствует нормальное значение времени");
                this.LogError("::table_value");

                return;
            }

            var measurement = param.Measurement;
            var tableParameterKey = param.Value.GetKey();
            var tableParameter = (await FuseType.GetAllAsync(measurement)).FirstOrDefault(e => e.Info.Name == tableParameterKey);

            if (tableParameter == null)
            {
                throw new InvalidMemberException($"Номинал {memberTable} не имеет параметра таблицы {tableParameterKey}");
            }

            var ratedCurrentValue = Regex.Match(await ratedCurrentParameter.Value.GetTextAsync(), @"(\d+,?\d*\.?\d*)(?:mA|A)?").Groups[1].Value;
            var disconnectionTimeValue = Regex.Match(await disconnectionTimeParameter.Value.GetTextAsync(), @"(\d+,?\d*\.?\d*)(?:ms|s|msec|sec)?").Groups[1].Value;

            var fuse = (await tableParameter.GetFusesAsync())
                .FirstOrDefault(e =>
                {
                    return e.RatedCurrent.Equals(ratedCurrentValue)
                        && e.DisconnectionTime.Equals(disconnectionTimeValue);
                });

            NumberWithUnitValueData resultLimitValueData = null;

            if (fuse != null && fuse.LimitValue != null)
            {
                resultLimitValueData = await NumberWithUnitValueData.FromAsync($"{fuse.LimitValue} {tableParameter.Info.Unit}");
            }

            var memberResultType = this.GetMemberType(memberValue);

            if (memberResultType == MemberType.Socket)
            {
                this.sockets[memberValue] = resultLimitValueData;

                return;
            }

            var memberResultContainer = this.ResolveScriptedObject(memberValue, memberResultType);
            memberResultContainer.ResolveValue(resultLimitValueData);
        }

        /// <inheritdoc />
        public override void ResultLimitLink(string motherMember, string limitMember)
        {
            // The limit operand must resolve to a ScriptedObject holding a MeasurementResultLimit.
            // Any other outcome, including a name that does not start with L, R or P, ends the
            // instruction silently.
            if (!(this.ResolveScriptedObject(limitMember) is ScriptedObject targetVariable) || !(targetVariable.GetValueContainer() is MeasurementResultLimit limit))
            {
                return;
            }

            // The mother operand must likewise hold a MeasurementResult. The limit is checked
            // first, so a bad limit returns before the mother is looked up.
            if (!(this.ResolveScriptedObject(motherMember) is ScriptedObject motherContainer) ||
                !(motherContainer.GetValueContainer() is MeasurementResult motherResult))
            {
                return;
            }

            // How a limit that is already attached is handled is left to
            // MeasurementResult.AddLimit.
            motherResult.AddLimit(limit);
        }

        /// <inheritdoc />
        public override void ResultLimitUnLink(string motherMember, string limitMember)
        {
            // Same two lookups as ResultLimitLink, in the same order, with the same silent return
            // when either does not fit.
            if (!(this.ResolveScriptedObject(limitMember) is ScriptedObject targetVariable) ||
                !(targetVariable.GetValueContainer() is MeasurementResultLimit limit))
            {
                return;
            }

            if (!(this.ResolveScriptedObject(motherMember) is ScriptedObject motherContainer) ||
                !(motherContainer.GetValueContainer() is MeasurementResult motherResult))
            {
                return;
            }

            // RemoveLimit detaches the limit from the mother result found above.
            motherResult.RemoveLimit(limit);
        }

        /// <inheritdoc />
        public override void Print(object value)
        {
            // A null value and a value whose ToString returns null both print as an empty string,
            // with no newline added.
            string data = value?.ToString();

            if (data == null)
            {
                data = string.Empty;
            }

            Console.Write(data);
        }

        /// <inheritdoc />
        public override void PrintLine(object value)
        {
            // Same null handling as Print, followed by a line break.
            string data = value?.ToString();

            if (data == null)
            {
                data = string.Empty;
            }

            Console.WriteLine(data);
        }

        #endregion

        #region utilities

        /// <summary>
        /// Async counterpart of ResolveValueData, with the same branches and number parsing done
        /// through NumberWithUnitValueData.FromAsync. An L, R or P name that the index cannot
        /// supply, or whose entry is not a ScriptedObject, gives null.
        /// </summary>
        private async Task<IValueData> ResolveValueDataAsync(string memberName, MemberType type = MemberType.Undefined)
        {
            // Undefined doubles as not classified yet, so callers that already know the type skip
            // a second GetMemberType call.
            if (type == MemberType.Undefined)
            {
                type = GetMemberType(memberName);
            }

            switch (type)
            {
                case MemberType.Limit:
                case MemberType.Result:
                case MemberType.Parameter:
                    return (this.index[memberName] as ScriptedObject)?.GetValueData();

                case MemberType.Socket:
                    // A socket that was never written gives null.
                    return this.sockets[memberName];

                case MemberType.Number:
                case MemberType.Undefined:
                    // Every caret is stripped before parsing.
                    var numberResult = await NumberWithUnitValueData.FromAsync(memberName.Replace("^", string.Empty));

                    if (numberResult.IsValid)
                    {
                        return numberResult;
                    }

                    // A failed parse falls through to the text fallback below.
                    break;
            }

            // Quoted text and unparsed literals end here with every apostrophe removed, so 'ok'
            // becomes ok and a bare abc stays abc.
            return new TextValueData(memberName.Replace("'", string.Empty));
        }

        /// <summary>
        /// Resolves operands for every synchronous instruction. Socket names read the socket store,
        /// numbers and unclassified names are parsed, and L, R and P names read their object's
        /// value data.
        /// </summary>
        private IValueData ResolveValueData(string memberName, MemberType type = MemberType.Undefined)
        {
            if (type == MemberType.Undefined)
            {
                type = GetMemberType(memberName);
            }

            switch (type)
            {
                case MemberType.Socket:
                    return this.sockets[memberName];

                case MemberType.Number:
                case MemberType.Undefined:
                    // Parsing sees the literal without carets. An invalid number is not returned
                    // but drops to the text fallback.
                    var number = NumberWithUnitValueData.From(memberName.Replace("^", string.Empty));

                    if (number.IsValid)
                    {
                        return number;
                    }

                    break;

                case MemberType.Limit:
                case MemberType.Result:
                case MemberType.Parameter:
                    // An entry that is missing, or is not a ScriptedObject, yields null, which
                    // callers treat as a missing operand.
                    var result = this.index[memberName] as ScriptedObject;

                    if (result == null)
                    {
                        return null;
                    }

                    return result.GetValueData();
            }

            // Text operands have no case of their own and arrive here directly.
            return new TextValueData(memberName.Replace("'", string.Empty));
        }

        /// <summary>
        /// Only limit, result and parameter names reach the index. Sockets, text and numbers never
        /// have an object and always give null.
        /// </summary>
        private IScriptedObject ResolveScriptedObject(string memberName, MemberType type = MemberType.Undefined)
        {
            if (type == MemberType.Undefined)
            {
                type = GetMemberType(memberName);
            }

            switch (type)
            {
                case MemberType.Limit:
                case MemberType.Result:
                case MemberType.Parameter:
                    // The name is passed with its prefix letter, as in R3, as the index key.
                    return this.index[memberName];
            }

            return null;
        }

        /// <summary>
        /// Maps the script's status codes to GeneralStatus. The only codes recognized are 1, 2 and
        /// 5, and every other integer, negative ones included, becomes False.
        /// </summary>
        private GeneralStatus ResolveStatus(int status)
        {
            switch (status)
            {
                case 1:
                    return GeneralStatus.True;

                case 2:
                    return GeneralStatus.Aborted;

                case 5:
                    return GeneralStatus.Undefined;
            }

            return GeneralStatus.False;
        }

        /// <summary>
        /// Classifies an operand by its first character alone, case-sensitively. L12 is a limit, S1
        /// a socket and 'x' text, while r1, 12 or -5 all count as numbers. Only a null or empty
        /// name gives Undefined.
        /// </summary>
        private MemberType GetMemberType(string member)
        {
            if (string.IsNullOrEmpty(member))
            {
                return MemberType.Undefined;
            }

            switch (member[0])
            {
                case 'L':
                    return MemberType.Limit;

                case 'R':
                    return MemberType.Result;

                case 'P':
                    return MemberType.Parameter;

                case 'S':
                    return MemberType.Socket;

                case '\'':
                    return MemberType.Text;
            }

            // Number is the catch-all here; whether the text really is a number is decided later
            // by parsing.
            return MemberType.Number;
        }

        /// <summary>
        /// Scratch storage for socket operands, keyed by the full name including the S. Reading an
        /// unknown key returns null instead of throwing, and writing replaces any earlier value,
        /// null included.
        /// </summary>
        private class SocketsIndex
        {
            public IValueData this[string key]
            {
                get
                {
                    if (!this.index.TryGetValue(key, out IValueData result))
                    {
                        return null;
                    }

                    return result;
                }

                set => this.index[key] = value;
            }

            private readonly Dictionary<string, IValueData> index = new Dictionary<string, IValueData>();
        }

        #endregion

        #region private enums

        /// <summary>
        /// Operand kinds derived from the first character. Undefined also serves as the default
        /// parameter value, meaning the caller has not classified the name yet.
        /// </summary>
        private enum MemberType
        {
            Limit,

            Result,

            Parameter,

            Socket,

            Text,

            Number,

            Undefined,
        }

        #endregion

        #region members

        /// <summary>
        /// One socket store per interlayer instance. Socket values written by one instruction are
        /// visible to later instructions on the same instance but not to other instances.
        /// </summary>
        private readonly SocketsIndex sockets = new SocketsIndex();

        private readonly ScriptedObject.Index index;

        #endregion
    }
}
