/*
 * Builds LIMIT with the limit id in its limit parameter.
 */
using System;
using PhysicsNS = Physics;
using UtilsNS = Utils;
using SpecsNS = ProbeSpecs;

namespace Smp2Commands
{
    public class CommandSetLimit : Command
    {
        public const string CMD_STR = "LIMIT";

        public CommandSetLimit(SpecsNS.Limit.Id limit, int timeout_msec = 4000, bool ObsoleteAttribute = false)
            : base(CMD_STR, timeout_msec)
        {
            // With the flag false, the default, the id's own ToString text is sent.
            if (!ObsoleteAttribute)
            {
                SetParameter("limit", limit.ToString());
            }
            else
            {
                // With the flag true, only NONE, PUBLIC and WORKERS are sent, as "none", "public"
                // and "workers"; any other id adds no limit parameter.
                if (limit == SpecsNS.Limit.Id.NONE)
                {
                    SetParameter("limit", "none");
                }
                else if (limit == SpecsNS.Limit.Id.PUBLIC)
                {
                    SetParameter("limit", "public");
                }
                else if (limit == SpecsNS.Limit.Id.WORKERS)
                {
                    SetParameter("limit", "workers");
                }
            }
        }
    }
}
