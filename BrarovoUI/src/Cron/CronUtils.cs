using System;
using log4net;
using Brarovo.Framework.Common;

namespace Brarovo.UI.Cron
{
    // we need 2 enums for one field because different types of cron expressions may require different types of tokens for the one field
    public enum CronExpressionType
    {
        /// <summary>
        /// Values are explicit and out of declaration order, so reordering or adding members must
        /// keep each existing number unchanged.
        /// </summary>
        Unknown =                   0,
        DailySingleTime =           3,
        Weekly =                    2,
        Monthly =                   1,
        DailyStartTimeAndInc =      4,
        DailyTimeList =             5,
    };

    public enum CronTokenType
    {
        /// <summary>
        /// Unknown is zero, so a default-initialized token type reads as Unknown.
        /// </summary>
        Unknown =                   0, 
        Single =                    1, // "13"
        SingleAndIncrement =        2, // "13/2"
        List =                      3 // "13,15"
    };
}
