/*
 * Runs the inherited About tests against a simulator Fenvaza built with a new service-locator
 * stub, which the static locator reaches through a per-thread field.
 */
using Fenvaza.Interface;
using Fenvaza.Interface.About;
using NUnit.Framework;
using Rhino.Mocks;
using System;

namespace Fenvaza.Simulator.FenvazaModel.Fenvaza.AboutModel
{
	[TestFixture]
	public class AboutTests : IAboutTests
	{
		[ThreadStatic]
		static IServiceLocator serviceLocatorStub;

		public AboutTests()
		{
			ServiceLocator.SetLocationProvider(() => serviceLocatorStub);
		}

		protected override IFenvaza CreateFenvaza()
		{
			serviceLocatorStub = MockRepository.GenerateStub<IServiceLocator>();
			return new Fenvaza(applicationLoggerStub);
		}
	}
}
