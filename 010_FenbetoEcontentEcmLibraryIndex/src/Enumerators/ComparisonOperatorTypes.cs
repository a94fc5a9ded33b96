/*
 * Lists filter comparison operators, each carrying its operator text in a Description attribute.
 * The three like members share identical text, so only the member name distinguishes starts-with,
 * contains and ends-with.
 */
using System;
using System.ComponentModel;

namespace  Fenbeto.Econtent.Ecm.Library.Index.Enumerators
{
    public enum ComparisonOperatorTypes
    {
        [Description("=")]
        equal,
        [Description("<")]
        lower,
        [Description(">")]
        higher,
        [Description("<=")]
        lowerEqual,
        [Description(">=")]
        higherEqual,
        [Description("like")]
        likeStartsWith,
        [Description("like")]
        likeContains,
        [Description("like")]
        likeEndsWith,
        [Description("between")]
        interval
    }
}
