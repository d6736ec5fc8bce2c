namespace TelsaRio.Droid
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	using Android.Graphics;
	using Android.Support.V7.Widget;
    using Android.Views;
	using Android.Widget;
	using Bratazo.Common.InteractiveMaps;
	using TelsaRio.Common.Capabilities;
	using TelsaRio.Common.Functionallity;

	/// <summary>
	/// Adapter that handles the schedule.
	/// </summary>
	public class ScheduleAdapter : RecyclerView.Adapter, XamarinItemTouchHelper.IItemTouchHelperAdapter
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleAdapter"/> class.
        /// </summary>
        /// <param name="dragStartListener">Listener to handle drag actions.</param>
        public ScheduleAdapter(XamarinItemTouchHelper.IOnStartDragListener dragStartListener)
        {
            this.mDragStartListener = dragStartListener;
        }

		/// <summary>
		/// Gets or sets the items for the list.
		/// </summary>
		public ObservableCollection<Zone> Items
        {
            get => this.mItems;
            set => this.mItems = value;
        }

		/// <summary>
		/// Gets or sets the mSelectedItems.
		/// </summary>
		public ObservableCollection<bool> mSelectedItems = new ObservableCollection<bool>();

		/// <summary>
		/// Gets or sets the power modes of the zones.
		/// </summary>
		public ObservableCollection<int> mPowerModes = new ObservableCollection<int>();

		/// <summary>
		/// Gets a value indicating whether the mSelectedItems collection has any elements with value = true
		/// </summary>
		/// <returns><c>true</c> if the mSelectedItems contains any element with value equals true otherwise <c>false</c>.</returns>
		public bool ExistCheckedZones()
		{
			// An empty selection list counts as nothing checked.
			foreach (bool value in this.mSelectedItems)
			{
				if (value)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gets or sets a value indicating whether this adapter is enabled.
		/// </summary>
		public bool enable;

		/// <summary>
		/// Gets or sets the mItems.
		/// </summary>
		private ObservableCollection<Zone> mItems = new ObservableCollection<Zone>();
        private XamarinItemTouchHelper.IOnStartDragListener mDragStartListener;

		/// <summary>
		/// Creates a view holder from a specific group.
		/// </summary>
		/// <param name="parent">Parent view group.</param>
		/// <param name="viewType">Expected view group type.</param>
		/// <returns>A <see cref="RecyclerView.ViewHolder"/> with the inflated view.</returns>
		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
			return new ItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.viewzones, parent, false));
        }

		/// <summary>
		/// Binds the zone at a specific position to the view holder.
		/// </summary>
		/// <param name="holder">View holder displaying a zone in the schedule.</param>
		/// <param name="position">Position of the zone containing the data to bind to the holder.</param>
		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
			ItemViewHolder itemHolder = (ItemViewHolder)holder;
			// Items and mSelectedItems are read at the same position, so mSelectedItems must hold
			// an entry for every zone or ElementAt throws.
			itemHolder.textView.Text = this.mItems.ElementAt(holder.AdapterPosition).Name;
			itemHolder.checkView.Checked = this.mSelectedItems.ElementAt(holder.AdapterPosition);
			// Touching the handle starts a drag through the listener, which leads to OnItemMove.
			itemHolder.handleView.SetOnTouchListener(new XamarinItemTouchHelper.TouchListenerHelper(itemHolder, this.mDragStartListener));

			// The handlers read the row's position when they fire, so a view holder that the list
			// binds again keeps the ones of its first bind instead of gaining more.
			bool firstBind = !itemHolder.bound;
			itemHolder.bound = true;
			if (firstBind)
			{
				itemHolder.checkView.CheckedChange += delegate (object sender, CheckBox.CheckedChangeEventArgs e)
				{
					// While enable is false, mSelectedItems is never updated from the check box.
					if (!this.enable)
					{
						// Puts back the zone's stored tick, which a tap or a new bind may have changed
						itemHolder.checkView.Checked = this.mSelectedItems[holder.AdapterPosition];
						return;
					}

					// The position is read when the event fires, not when the row was bound, so a tick
					// lands on the zone after any moves.
					if (itemHolder.checkView.Checked)
					{
						this.mSelectedItems[holder.AdapterPosition] = true;
					}
					else
					{
						this.mSelectedItems[holder.AdapterPosition] = false;
					}

					// Check which activity implemented the interface
					if (this.mDragStartListener is DetailScheduleActivity)
					{
						((DetailScheduleActivity)this.mDragStartListener).EnableSave(this.ExistCheckedZones());
					}
					else
					{
						((CustomPlayActivity)this.mDragStartListener).EnableSave(this.ExistCheckedZones());
					}			
					};
			}

			// mPowerModes may be shorter than Items. Rows without an entry keep whatever image the
			// view already shows.
			if (this.mPowerModes.Count > 0)
			{
				if(holder.AdapterPosition < this.mPowerModes.Count)
				{
					Console.WriteLine("mPowerModes=" + this.mPowerModes[holder.AdapterPosition].ToString());
					SetBtnImge(itemHolder, this.mPowerModes[holder.AdapterPosition]);
				}
			}

			if (firstBind)
			{
				itemHolder.btnPowerimg.Click += delegate
				{
					// The current level is the zone's stored power mode, whose image the bind step
					// shows.
					string pos = this.mPowerModes[holder.AdapterPosition].ToString();
					Console.WriteLine("btnPowerimg.Click value=" + pos);
					// With PowerLevels the level cycles 1, 2, 3, 1. Without it, it cycles 1, 2, 1. For
					// example, a level of 3 becomes 4 and wraps to 1.
					pos = (int.Parse(pos) + 1).ToString();
					if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
					{
						if (pos == "4") 
						{
							pos = "1";
						}
					}
					else
					{
						if (pos == "3")
						{
							pos = "1";
						}
					}

					// Unlike the bind step, this write needs mPowerModes to already hold an entry at
					// this position.
					this.mPowerModes[holder.AdapterPosition] = int.Parse(pos);
					SetBtnImge(itemHolder, int.Parse(pos));
					itemHolder.btnPowerimg.Tag = pos;
				};

				itemHolder.btnPower.Click += delegate
				{
					// The chosen mode is stored only when a non-empty zoneName came back. The choice
					// index is stored plus one to match the levels that start at 1, used by
					// SetBtnImge.
					UiHelper.ChoiceCleaningMode((Android.App.Activity)this.mDragStartListener, () => { }, () =>
					{
						if (UiHelper.zoneName != null && UiHelper.zoneName.Length > 0)
						{
							itemHolder.btnPower.Text = UiHelper.zoneName;
							this.mPowerModes[holder.AdapterPosition] = UiHelper.pos + 1;
						}
					}, string.Empty, string.Empty);
				};
			}
        }

		/// <summary>
		/// Removes the element of a specific position from the <see cref="mSelectedItems"/>, <see cref="mPowerModes"/> and <see cref="mItems"/> collections.
		/// </summary>
		/// <param name="position">Delimits the range to remove in <see cref="mSelectedItems"/>, <see cref="mPowerModes"/> and <see cref="mItems"/>.</param>
		public void OnItemDismiss(int position)
        {
			// The three lists shrink at the same position so each tick and power mode stays beside
			// its zone.
			mItems.Remove(this.mItems.ElementAt(position));
			mSelectedItems.RemoveAt(position);
			mPowerModes.RemoveAt(position);
			this.NotifyItemRemoved(position);
        }

		/// <summary>
		/// Performs a move element from a position to a to position.
		/// </summary>
		/// <param name="fromPosition">Start index.</param>
		/// <param name="toPosition">Destination index.</param>
		/// <returns>Returns <c>true</c>.</returns>
		public bool OnItemMove(int fromPosition, int toPosition)
        {
			// The three lists move the same way so the tick and power mode follow their zone. The
			// entries in between shift by one.
			this.mItems.Move(fromPosition, toPosition);
			this.mSelectedItems.Move(fromPosition, toPosition);
			this.mPowerModes.Move(fromPosition, toPosition);

			// Returning true tells the touch helper the move was accepted.
			this.NotifyItemMoved(fromPosition, toPosition);
			return true;
        }

		/// <summary>
		/// Gets the count of items in the schedule.
		/// </summary>
		public override int ItemCount
        {
            // The row count comes from Items alone.
            get { return this.mItems.Count; }
        }

		/// <summary>
		/// View holder class representing an element on the schedule.
		/// </summary>
		public class ItemViewHolder : RecyclerView.ViewHolder, XamarinItemTouchHelper.IItemTouchHelperViewHolder
		{
			/// <summary>
			/// Reference to the view of the item.
			/// </summary>
			public TextView textView;

			/// <summary>
			/// Reference to the view of the handle.
			/// </summary>
			public ImageView handleView;

			/// <summary>
			/// Reference to the check box of the item.
			/// </summary>
			public CheckBox checkView;

            /// <summary>
            /// Reference to the power button of the item.
            /// </summary>
            public Button btnPower;

            /// <summary>
            /// Reference to the power image of the item.
            /// </summary>
            public ImageButton btnPowerimg;

            public View _itemView;

            /// <summary>
            /// Whether the adapter has bound this holder before and so given it its handlers.
            /// </summary>
            public bool bound;

            /// <summary>
            /// Initializes a new instance of the <see cref="ItemViewHolder"/> class.
            /// </summary>
            /// <param name="itemView">View for the item holder.</param>
            public ItemViewHolder(View itemView) : base(itemView)
            {
                _itemView = itemView;
                this.textView = itemView.FindViewById<TextView>(Resource.Id.nameTextView);
                this.handleView = itemView.FindViewById<ImageView>(Resource.Id.handleTextView);
                this.checkView = itemView.FindViewById<CheckBox>(Resource.Id.checkBox);
                this.btnPower = itemView.FindViewById<Button>(Resource.Id.btnPower);
                this.btnPowerimg = itemView.FindViewById<ImageButton>(Resource.Id.btnPowerimg);

                // With custom_power_level only the image button shows. Without it both power
                // controls are hidden; btnPower is Gone in both cases.
                if (CapabilitiesExtensions.IsActive(Common.Capabilities.Capability.PowerZones))
                {
                    this.btnPowerimg.Visibility = ViewStates.Visible;
                    this.btnPower.Visibility = ViewStates.Gone;
                }
                else
                {
                    this.btnPower.Visibility = ViewStates.Gone;
                    this.btnPowerimg.Visibility = ViewStates.Gone;
                }
            }

            /// <summary>
            /// Highlights the background of the selected item.
            /// </summary>
            public void OnItemSelected()
            {
                // The grey background marks the row during a drag, and OnItemClear sets it back to
                // white.
                this._itemView.SetBackgroundColor(Color.LightGray);                
			}

            /// <summary>
            /// Clears the background color of the selected frame.
            /// </summary>
            public void OnItemClear()
            {
                this._itemView.SetBackgroundColor(Color.White);
            }
        }

        /// <summary>
        /// Sets the power image per level.
        /// </summary>
        /// <param name="itemHolder">View holder showing the power image.</param>
        /// <param name="value">The power value corresponding to the next image.</param>
        private static void SetBtnImge(ItemViewHolder itemHolder, int value)
        {
            // With PowerLevels: 1 is Eco, 2 is Standard, 3 is Power. Without it: 1 is Turbo off, 2
            // is Turbo on. Any other value leaves the image unchanged.
            switch (value)
            {
                case 1:
                    if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                    {
                        itemHolder.btnPowerimg.SetImageResource(Resource.Drawable.Eco_Press);
                    }
                    else
                    {
                        itemHolder.btnPowerimg.SetImageResource(Resource.Drawable.Turbo_off);
                    }
                    break;
                case 2:
                    if (RobotManager.Instance.Scope.Data.Capabilities?.PowerLevels != null)
                    {
                        itemHolder.btnPowerimg.SetImageResource(Resource.Drawable.Standard_Press);
                    }
                    else
                    {
                        itemHolder.btnPowerimg.SetImageResource(Resource.Drawable.Turbo_on);
                    }
                    break;

                case 3:
                    // Level 3 shows the same image whether or not PowerLevels is set.
                    itemHolder.btnPowerimg.SetImageResource(Resource.Drawable.Power_Press);
                    break;
            }
        }
    }
}
