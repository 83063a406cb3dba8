/*
 * Declares storage for hearing screener results: saving, loading, deleting and renaming tests by
 * Id, tracking whether a rename was prompted, and reporting through an event whether any results
 * exist.
 */
using System;
using System.Linq;

namespace HearingTestLogic_MonoTouch
{
	public interface ITestResultsRepository
	{
        void SaveTestResults(HearingScreenerResults results);
		Test SaveTestResultsAndGetTest(HearingScreenerResults results);
		
		void DeleteTest(int testId);
		
		IQueryable<HearingScreenerResults> GetAllTestsResults();

		HearingScreenerResults GetTestResults(int testId);
		
		string GetTestName(int testId);
		void RenameTest(int testId, string name);
		
		bool GetRenamePrompted(int testId);
		void SetRenamePrompted(int testId);
		
		event EventHandler AnyResultsExistChanged;
		bool AnyResultsExist();
	}
}
