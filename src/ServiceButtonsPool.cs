/*
 * Object pool of service button views, tagged with a service type string set at construction.
 */
using System;
using UnityEngine;

namespace BackOfficeSDK
{
	internal class ServiceButtonsPool : ObjectPool<ServiceButtonView>
	{
		public readonly string serviceType;

		public ServiceButtonsPool(string serviceType, Func<Transform, ServiceButtonView> factory) : base(factory)
		{
			this.serviceType = serviceType;
		}
	}
}
