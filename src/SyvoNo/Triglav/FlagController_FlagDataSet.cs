/*
 * Holds one indexed set of sixteen boolean flags plus a matching "use" toggle for each bit,
 * serialized and drawn by Odin Inspector as two horizontal rows. The int constructor unpacks the
 * low sixteen bits of a packed value into flag0 through flag15, and bits above 15 are ignored.
 * When a flag is switched on in the inspector, that bit's OnValueChanged callback also switches on
 * its use toggle. Switching a flag off leaves its use toggle unchanged.
 */
using Sirenix.OdinInspector;
using System;

namespace SyvoNo.Triglav
{
	[Serializable]
	public class FlagController_FlagDataSet
	{
		#region SERIALIZED VARIABLES


		public int index;

		/// <summary>
		/// Bits are declared from 15 down to 0, so each row reads most significant bit first. Only
		/// the first field of a group carries a label; the rest hide theirs to keep the row
		/// compact.
		/// </summary>
		[LabelText("Use")]
		[LabelWidth(32f)]
		[HorizontalGroup("Use")]
		public bool useBit15;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit14;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit13;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit12;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit11;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit10;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit9;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit8;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit7;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit6;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit5;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit4;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit3;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit2;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit1;
		
		[HorizontalGroup("Use")]
		[HideLabel]
		public bool useBit0;

		/// <summary>
		/// Each OnValueChanged names its private callback below by string. Renaming a callback
		/// without updating the attribute breaks that link.
		/// </summary>
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange15")]
		[LabelText("Flags")]
		[LabelWidth(32f)]
		public bool flag15;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange14")]
		[HideLabel]
		public bool flag14;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange13")]
		[HideLabel]
		public bool flag13;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange12")]
		[HideLabel]
		public bool flag12;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange11")]
		[HideLabel]
		public bool flag11;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange10")]
		[HideLabel]
		public bool flag10;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange9")]
		[HideLabel]
		public bool flag9;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange8")]
		[HideLabel]
		public bool flag8;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange7")]
		[HideLabel]
		public bool flag7;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange6")]
		[HideLabel]
		public bool flag6;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange5")]
		[HideLabel]
		public bool flag5;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange4")]
		[HideLabel]
		public bool flag4;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange3")]
		[HideLabel]
		public bool flag3;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange2")]
		[HideLabel]
		public bool flag2;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange1")]
		[HideLabel]
		public bool flag1;
		[HorizontalGroup("flags")]
		[OnValueChanged("onFlagChange0")]
		[HideLabel]
		public bool flag0;


		#endregion


		#region CONSTRUCTOR


		/// <summary>
		/// Leaves index at 0 and every flag and use toggle false.
		/// </summary>
		public FlagController_FlagDataSet()
		{
		}

		/// <summary>
		/// Only the flags are filled here. The use toggles stay false, and the change callbacks do
		/// not run, since they fire on inspector edits rather than on field assignment.
		/// </summary>
		public FlagController_FlagDataSet(int index, int bits)
		{
			this.index = index;

			// Each flag tests one power-of-two mask. For example, bits = 32773 (32768 + 4 + 1)
			// sets flag0, flag2 and flag15 and clears the others. A negative bits value still
			// contributes only its low sixteen bits, because every mask is positive.
			flag0 = (bits & 1) > 0;
			flag1 = (bits & 2) > 0;
			flag2 = (bits & 4) > 0;
			flag3 = (bits & 8) > 0;
			flag4 = (bits & 16) > 0;
			flag5 = (bits & 32) > 0;
			flag6 = (bits & 64) > 0;
			flag7 = (bits & 128) > 0;
			flag8 = (bits & 256) > 0;
			flag9 = (bits & 512) > 0;
			flag10 = (bits & 1024) > 0;
			flag11 = (bits & 2048) > 0;
			flag12 = (bits & 4096) > 0;
			flag13 = (bits & 8192) > 0;
			flag14 = (bits & 16384) > 0;
			flag15 = (bits & 32768) > 0;
		}


		#endregion


		#region UPDATE FUNCTIONS


		/// <summary>
		/// Only a true flag forces its use toggle on. Clearing the flag does nothing here, so a use
		/// toggle set earlier stays set.
		/// </summary>
		private void onFlagChange0()
		{
			if (flag0)
			{
				useBit0 = true;
			}
		}

		private void onFlagChange1()
		{
			if (flag1)
			{
				useBit1 = true;
			}
		}

		private void onFlagChange2()
		{
			if (flag2)
			{
				useBit2 = true;
			}
		}

		private void onFlagChange3()
		{
			if (flag3)
			{
				useBit3 = true;
			}
		}

		private void onFlagChange4()
		{
			if (flag4)
			{
				useBit4 = true;
			}
		}

		private void onFlagChange5()
		{
			if (flag5)
			{
				useBit5 = true;
			}
		}

		private void onFlagChange6()
		{
			if (flag6)
			{
				useBit6 = true;
			}
		}

		private void onFlagChange7()
		{
			if (flag7)
			{
				useBit7 = true;
			}
		}

		private void onFlagChange8()
		{
			if (flag8)
			{
				useBit8 = true;
			}
		}

		private void onFlagChange9()
		{
			if (flag9)
			{
				useBit9 = true;
			}
		}

		private void onFlagChange10()
		{
			if (flag10)
			{
				useBit10 = true;
			}
		}

		private void onFlagChange11()
		{
			if (flag11)
			{
				useBit11 = true;
			}
		}

		private void onFlagChange12()
		{
			if (flag12)
			{
				useBit12 = true;
			}
		}

		private void onFlagChange13()
		{
			if (flag13)
			{
				useBit13 = true;
			}
		}

		private void onFlagChange14()
		{
			if (flag14)
			{
				useBit14 = true;
			}
		}

		/// <summary>
		/// This is the same pattern for bit 15, the leftmost box in the inspector's flag row, whose
		/// label "Flags" comes from its field attributes.
		/// </summary>
		private void onFlagChange15()
		{
			if (flag15)
			{
				useBit15 = true;
			}
		}


		#endregion
	}
}
