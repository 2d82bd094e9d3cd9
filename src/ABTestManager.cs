/*
 * Holds the player's A/B test assignments as a list of test-name/group pairs and answers
 * membership queries against it. The list comes either from Base64-encoded JSON through Initialize
 * or from a plain JSON array of mobile entries through UpdateMobileABtests. UpdateMobileABtests
 * rebuilds the list and raises OnABTestUpdate. Each source replaces the whole list, so the latest
 * successful call wins.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Text;
using UnityEngine;

public class Test
{
	[JsonProperty(PropertyName = "test_name")]
	public string ABTestName;
	[JsonProperty(PropertyName = "test_group")]
	public string ABTestGroup;
}
public class ABTest
{
	[JsonProperty(PropertyName = "tests")]
	public List<Test> ABTestList = new List<Test>();
}
public class MobileTest
{
	[JsonProperty(PropertyName = "ab-test")]
	public string ABTestName;
	[JsonProperty(PropertyName = "group")]
	public string ABTestGroup;
}
public class ABTestManager : Singleton<ABTestManager>
{
	private ABTest _abTest;

	public List<Test> ABTestAnalyticJson
	{
		get
		{
			return _abTest != null ? _abTest.ABTestList : null;
		}
	}

	public Action OnABTestUpdate;

	public void Initialize(string ABTestInfo)
	{
		if (ABTestInfo != null)
		{
			// The argument is Base64 of UTF-8 JSON shaped like
			// {"tests":[{"test_name":..,"test_group":..}]}. A null argument keeps the current
			// list.
			string jsonString = Encoding.UTF8.GetString(System.Convert.FromBase64String(ABTestInfo));
			_abTest = JsonConvert.DeserializeObject<ABTest>(jsonString);
		}
	}
	public void UpdateMobileABtests(string ABTestsInfo)
	{
		if (ABTestsInfo != null)
		{
			List<MobileTest> mobileTests = JsonConvert.DeserializeObject<List<MobileTest>>(ABTestsInfo);
			ConvertMobileABTestToABTest(mobileTests);
		}
	}

	private void ConvertMobileABTestToABTest(List<MobileTest> mobileTests)
	{
		// An empty array keeps the previous list and raises no event.
		if (mobileTests.Count > 0)
		{
			_abTest = new ABTest()
			{
				ABTestList = new List<Test>()
			};

			foreach (MobileTest mobileTest in mobileTests)
			{
				_abTest.ABTestList.Add(new Test()
				{
					ABTestName = mobileTest.ABTestName,
					ABTestGroup = mobileTest.ABTestGroup
				});
			}

			if(OnABTestUpdate!=null)
			{
				OnABTestUpdate();
			}
		}
	}
	
	public bool IsInTest(string testName)
	{
		if (_abTest == null || _abTest.ABTestList == null)
		{
			return false;
		}
		return _abTest.ABTestList.FindIndex(x => x.ABTestName == testName) != -1;
	}

	public bool IsInGroup(string testName, string groupName)
	{
		// IsInTest rules out a null list before the second search. For example, with [{x, b}],
		// IsInGroup("x","b") is true and IsInGroup("x","a") is false.
		return IsInTest(testName) && _abTest.ABTestList.FindIndex(x => x.ABTestName == testName && x.ABTestGroup == groupName) != -1;
	}
}
