// The meter is reached through the process-wide USB_VIRTUAL_COM_PORTS variable, so test classes run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
