# 小学英语: make test (测试), make run (启动程序)
# Both install what is missing (Debian packages), build, make the database, and start the
# stand-in web services (stubs/server.py, an HTTP proxy on a free loopback port) and Xvfb.
APP = src/bin/Debug/net48
TESTS = tests/bin/Debug/net48
PACKAGES = mono-complete libgdiplus xvfb xauth openbox sqlite3 fonts-wqy-zenhei
CA = build/ca
SHELL = /bin/bash

.PHONY: deps build test run

deps:
	@dpkg -s $(PACKAGES) >/dev/null 2>&1 || (apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y $(PACKAGES))

build: deps
	dotnet build tests/NewConcept.Tests.csproj -nologo -v q
	for d in $(APP) $(TESTS); do gcc -shared -fPIC -o $$d/libwinmm.so stubs/winmm.c; done
	[ -f $(APP)/newconcept.db ] || cat src/newconcept.sql stubs/catalog.sql | sqlite3 $(APP)/newconcept.db
	rm -f $(TESTS)/newconcept.template.db
	cat src/newconcept.sql stubs/catalog.sql | sqlite3 $(TESTS)/newconcept.template.db

# Starts the stand-in server and, when $(1) is set or there is no $$DISPLAY, an Xvfb; then runs $(2).
define WITH_SERVICES
	set -e; mkdir -p $(CA); \
	port=$$(python3 -c 'import socket; s=socket.socket(); s.bind(("127.0.0.1", 0)); print(s.getsockname()[1])'); \
	python3 stubs/server.py $$port --ca-dir $(CA) & server=$$!; xvfb=; \
	trap 'kill $$server $$xvfb 2>/dev/null || true' EXIT; \
	for i in $$(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$$port) 2>/dev/null && break; sleep 0.1; done; \
	export XDG_CONFIG_HOME=$(CURDIR)/build/config; cert-sync --quiet --user $(CA)/ca.pem; \
	if [ -n "$(1)" ] || [ -z "$$DISPLAY" ]; then \
	  n=$$(for d in $$(seq 90 140); do [ -e /tmp/.X11-unix/X$$d ] || [ -e /tmp/.X$$d-lock ] || { echo $$d; break; }; done); \
	  Xvfb :$$n -screen 0 1400x900x24 -nolisten tcp & xvfb=$$!; export DISPLAY=:$$n; sleep 1; \
	  openbox & xvfb="$$xvfb $$!"; sleep 0.5; \
	fi; \
	export http_proxy=http://127.0.0.1:$$port MONO_IOMAP=all; \
	$(2)
endef

test: build
	$(call WITH_SERVICES,own,cd $(TESTS) && mono xunit.console.exe NewConcept.Tests.dll -parallel none -noshadow -appdomains denied $(TESTARGS))

run: build
	$(call WITH_SERVICES,,cd $(APP) && mono NewConcept.exe)
