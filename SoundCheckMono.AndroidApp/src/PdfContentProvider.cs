/*
 * Content provider that hands files from the app's private files folder to other apps as read-only
 * PDF streams, through content URIs under CONTENT_URI. Only OpenFile and GetType return data;
 * query and insert return null and delete returns 0.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Database;
using Uri = Android.Net.Uri;
using Android.Views;
using Java.IO;
using Android.OS;
using System.IO;

namespace SoundCheckMono.AndroidApp
{
	[ContentProvider(new string[] {"SoundCheckMono.AndroidApp.PdfContentProvider"},Exported = true)]
	public class PdfContentProvider : ContentProvider
	{
		// The authority matches the one in the attribute, so a URI such as CONTENT_URI plus
		// /report.pdf is routed here and opens report.pdf.
		public static Uri CONTENT_URI = Uri.Parse ("content://SoundCheckMono.AndroidApp.PdfContentProvider");
		public override int Delete (Uri uri, string selection, string[] selectionArgs)
		{
			return 0;
		}

		public override string GetType (Uri uri)
		{
			// Every URI is reported as a PDF, whatever file it names.
			return "application/pdf";
		}

		public override Uri Insert (Uri uri, ContentValues values)
		{
			return null;
		}

		public override bool OnCreate ()
		{
			return true;
		}

		public override ICursor Query (Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return null;
		}

		public override int Update (Uri uri, ContentValues values, string selection, string[] selectionArgs)
		{
			throw new NotImplementedException ();
		}

		public override ParcelFileDescriptor OpenFile (Uri uri, string mode)
		{
			// Only a file of the app's files folder is served, by its name (the last path segment).
			var file = Context.GetFileStreamPath (uri.LastPathSegment);

			// A missing file yields null rather than an exception.
			if (file.Exists ()) {
				return ParcelFileDescriptor.Open (file, ParcelFileMode.ReadOnly);
			}

			return null;
		}
	}
}
