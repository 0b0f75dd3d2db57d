/*
 * Reads flag and value pairs (-m method, -a argument, -c provider) into static members. Program
 * reads these right after calling SplitMethodInfo. Each successful call overwrites all three, and
 * a null or empty array throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static IXVEVO.TouchpointAnalyticsClient.Commons.TouchpointGraphicEnums;

namespace TouchpointGpuInfo.Util
{
    class ArgumentParser
    {
        public static MethodNameEnum MethodName;
        public static string Arguments { get; private set; }
        public static string ProviderName { get; private set; }


        private static string GetBuildArgsValue(List<String> arguments, String paramKey)
        {
            // A missing key, or a key at the end, yields null and then an empty string.
            var index = arguments.IndexOf(paramKey);
            // For ["-m","GpuProvider"], IndexOf gives 0 and the next element is "GpuProvider". A
            // key that is last in the list gets null from ElementAtOrDefault.
            var value = index < 0 ? null : arguments.ElementAtOrDefault(index + 1);
            if (!string.IsNullOrEmpty(value))
            {
                // Strips every double quote, so "\"abc\"" becomes abc.
                value = value.Replace("\"", string.Empty);
            }
            else
            {
                value = string.Empty;
            }
            return value;
        }

        public static void SplitMethodInfo(string[] args)
        {
            if (args != null && args.Length > 0)
            {
                List<String> arguments = args.ToList();

                // The TryParse result is ignored. On failure MethodName gets the enum's zero
                // value. Numeric strings also parse, and names must match case exactly.
                Enum.TryParse<MethodNameEnum>(GetBuildArgsValue(arguments, "-m"), out MethodName);
                Arguments = GetBuildArgsValue(arguments, "-a");
                ProviderName = GetBuildArgsValue(arguments, "-c");
            }
            else
            {
                throw new ArgumentNullException();
            }
        }

        public static void SplitMethodInfo(String args)
        {
            // Splits on single spaces and drops empty entries. "-m GpuProvider  -a x" gives four
            // tokens, and a quoted value with a space is split in two. A null string throws
            // NullReferenceException.
            SplitMethodInfo(args.Split(" ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
