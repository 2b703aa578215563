# Builds the two parts, the example and the tests with the dotnet SDK and runs them under Mono.

test:
	dotnet build tests
	cd tests/bin/Debug/net48 && mono xunit.console.exe Tests.dll -parallel none

run:
	dotnet build 002_EvretixClientpdftoflash
	mono 002_EvretixClientpdftoflash/bin/Debug/net48/Evretix.Client.pdftoflash.exe

.PHONY: test run
