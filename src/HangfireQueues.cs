/*
 * Hangfire queue name constants, plus CurrentInstance, a queue name that SafeParser builds from
 * this host's machine name during static initialization.
 */
using System;

namespace Core.Shared
{
    public class HangfireQueues
    {
        public const string Default = "default";
        public const string BillPayments = "billpayments";
        public const string LotteryGames = "lotterygames";
        public const string Obronix = "obronix";
        public const string Welveto = "welveto";
        public const string Notification = "notification";

        public static string CurrentInstance = SafeParser.GetSafeQueueName(Environment.MachineName);
    }
}
