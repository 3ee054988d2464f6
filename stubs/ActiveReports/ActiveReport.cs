/*
 * Stand-in for the ActiveReports report engine: a plain report class with the parameterless
 * constructor that lib.info.UIActiveReport calls. It renders nothing.
 */
namespace DataDynamics.ActiveReports
{
    public class ActiveReport
    {
        public ActiveReport()
        {
        }
    }
}
