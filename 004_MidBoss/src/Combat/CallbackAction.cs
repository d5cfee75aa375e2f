/*
 * An action that invokes its delegate once, when started, passing the source, itself and the extra
 * object. It then reports ended at once and never pauses. Update does nothing, because all the
 * work happens in Start.
 */
#region Using Directives

using System;

using MidBoss.Entities;

#endregion

namespace MidBoss.Combat
{

    #region Delegates

    public delegate void CallbackActionDelegate(IMobile source, CallbackAction action, object extra);

    #endregion

    public class CallbackAction : GameAction
	{
		#region Extra Properties

		private CallbackActionDelegate callback;
		private bool callbackCalled;
        private object extra;

		#endregion

        #region Constructors/Destructor

		public CallbackAction(IMobile source, CallbackActionDelegate callback, object extra = null)
			: base(source)
		{
			this.callback = callback;
            this.extra = extra;
		}

		#endregion

		public override void Start()
		{
			base.Start();

			// Runs after base.Start. The flag below is set only after the callback returns.
			callback(this.Source, this, this.Extra);

			callbackCalled = true;
		}

		public override void Update(TimeSpan totalGameTime)
		{
		}

		public override bool Ended
		{
			get { return base.Ended || callbackCalled; }
		}

		public override bool Pauses
		{
			get { return false; }
		}

		/// <summary>
		/// Callback and Extra can be swapped before Start; changing them afterwards has no effect.
		/// </summary>
		public CallbackActionDelegate Callback
		{
			get { return callback; }
			set { callback = value; }
		}

        public object Extra
        {
            get { return extra; }
            set { extra = value; }
        }
	}
}
