# Builds the two parts, the library's example and the tests with the dotnet SDK and runs them under Mono.
# The stand-ins for RecLib.dll, kernel32 and shell32 (stubs/) are built with gcc into stubs/bin,
# where Mono finds them through LD_LIBRARY_PATH.
STUBS = stubs/bin/libRecLib.so stubs/bin/libkernel32.so stubs/bin/libshell32.so
export LD_LIBRARY_PATH := $(CURDIR)/stubs/bin:$(LD_LIBRARY_PATH)

stubs/bin/lib%.so: stubs/%.c
	mkdir -p stubs/bin
	gcc -shared -fPIC -O2 -o $@ $<

test: $(STUBS)
	dotnet build tests
	cd tests/bin/Debug/net48 && mono xunit.console.exe Tests.dll -parallel none

run: $(STUBS)
	dotnet build Evretix.Client.pdftoflash
	mono Evretix.Client.pdftoflash/bin/Debug/net48/Evretix.Client.pdftoflash.exe

example: $(STUBS)
	dotnet build PublicUntility/example
	mono PublicUntility/example/bin/Debug/net48/Example.exe $(ARGS)

.PHONY: test run example
