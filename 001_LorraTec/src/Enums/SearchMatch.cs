/*
 * In note search, FullMatch uses one pattern; AllWords joins word patterns with AND; AnyWord and
 * OrderMatch with OR.
 */
namespace LorraTec.Enums
{
    public enum SearchMatch { AllWords, AnyWord, FullMatch, OrderMatch }
}
