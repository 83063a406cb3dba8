/*
 * Names app events sent as messages: audio device choice, learn screens, graph views, tests,
 * dealer search, emailed results and shutdown.
 */
using Android.Content;
using Android.Widget;
using Android.Media;
using Android.App;

namespace SoundCheckMono.Commmon.Messaging
{
	public enum Message {	
		HEADPHONES_SELECTED,
		EARPHONES_SELECTED,
		LEARN,
		LEARN_JOURNEY,	
		LEARN_ZENROVIO,
		LEARN_HEARINGAID,
		LEARN_ZENROVIO_FOUNDATION,
		VIEWED_GRAPH,		
		TEST_BEGIN,		
		TEST_COMPLETED,
		FIND_DEALER,
		EMAILED_RESULTS,
		APP_TERMINATING
	}
}
