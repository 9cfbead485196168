using Cronos;

namespace Core.Shared.Helpers
{
    public class CronHelper
    {
        // Bir string'in geçerli bir cron ifadesi olup olmadığını kontrol eder
        public static bool IsValidCronExpression(string cronExpression)
        {
            try
            {
                if (string.IsNullOrEmpty(cronExpression))
                {
                    return false;
                }

                // Cron ifadesini ayrıştırmayı dene
                CronExpression.Parse(cronExpression);
                return true;
            }
            catch
            {
                // Ayrıştırma hatası, geçersiz cron ifadesi
                return false;
            }
        }
    }
}
