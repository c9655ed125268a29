# Builds dotNETSpy with its stand-ins (stubs/), runs the tests or starts the example, under Xvfb and Mono.
# The tests run in the default AppDomain: under Mono, unloading a domain that made a COM wrapper
# aborts the runner once any test there has thrown.
NUGET_PACKAGES ?= $(HOME)/.nuget/packages
XUNIT = $(NUGET_PACKAGES)/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe
RUN = BRANETRA_RTHOME=$(CURDIR)/src MONO_IOMAP=all xvfb-run -a mono

test:
	dotnet build tests
	rm -f tests/bin/results.xml; $(RUN) $(XUNIT) tests/bin/Debug/net48/dotNETSpy.Tests.dll -noshadow -noappdomain -parallel none -xml tests/bin/results.xml; \
	status=$$?; grep -m1 -o 'passed="[0-9]*" failed="[0-9]*"' tests/bin/results.xml | tr -c '0-9' ' ' | awk '{print $$1 " passed, " $$2 " failed"}'; exit $$status

example:
	dotnet build example
	$(RUN) example/bin/Debug/net48/Example.exe

.PHONY: test example
