/*
 * Extends the drawer toggle so other code can subscribe to the drawer opening and closing. It
 * raises DrawerOpened or DrawerClosed before the base toggle does its own handling.
 */
using System;
using Android.App;
using Android.Views;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Legacy.App;

namespace SoundCheckMono.AndroidApp
{
	public class CustomDrawerToggle : ActionBarDrawerToggle
	{
		/// <summary>
		/// Both events are raised with a null EventArgs, so handlers must not read e.
		/// </summary>
		public event EventHandler DrawerClosed;
		public event EventHandler DrawerOpened;

		public CustomDrawerToggle (Activity activity, DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes) : base (activity, drawerLayout, drawerImageRes, openDrawerContentDescRes, closeDrawerContentDescRes)
		{
		}

		public override void OnDrawerClosed (View drawerView)
		{
			if (DrawerClosed != null) {
				DrawerClosed (this, null);
			}

			base.OnDrawerClosed (drawerView);
		}

		public override void OnDrawerOpened (View drawerView)
		{

			if (DrawerOpened != null) {
				DrawerOpened (this, null);
			}

			base.OnDrawerOpened (drawerView);
		}
	}
}
