/*
 * Builds SET_FIELD, sending "FIELD_E" for ELECTRIC and "FIELD_H" for MAGNETIC; any other field
 * value adds no field parameter.
 */
using PhysicsNS = Physics;
using UtilsNS = Utils;

namespace Smp2Commands
{
	public class CommandSetField : Command
	{
		public		const string	CMD_STR =		"SET_FIELD";
		
		public CommandSetField(PhysicsNS.EmData.Field field_type, int timeout_msec)
			: base(CMD_STR, timeout_msec)
		{
			if (field_type == PhysicsNS.EmData.Field.ELECTRIC)
			{
				SetParameter("field", "FIELD_E");
			}
			else if (field_type == PhysicsNS.EmData.Field.MAGNETIC)
			{
				SetParameter("field", "FIELD_H");
			}
		}
	}
}
